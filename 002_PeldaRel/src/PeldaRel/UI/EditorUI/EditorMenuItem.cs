/*
 * Builds one entry of the editor menu bar. The constructor adds a MenuList child layout.
 * CreateElements creates a blank EditorMenuUI sized 20 by 16. AfterCheckUI hides the list's
 * element and hands its Item to that EditorMenuUI as the panel it draws menus into.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.EditorUI
{

    /// <summary>
    /// 编辑器菜单栏子项目
    /// </summary>
    public class EditorMenuItem : UGUILayout
    {


        private MenuList menuPanel;
        public EditorMenuItem() : base("编辑器菜单", GetLayoutOptions())
        {
            menuPanel = new MenuList();
            AddElements(menuPanel);
        }

        private static UGUILayoutOption[] GetLayoutOptions()
        {
            return new UGUILayoutOption[]
            {
                UGUILayoutOptions.AutoLayoutElement()
            };
        }

        protected override IEnumerator CreateElements()
        {

            Element = CreateBlankInstance<EditorMenuUI>();

            UpdateGUIOptions();

            Element.Rect.sizeDelta = new Vector2(20, 16);

            yield return NOD();
        }

        protected override IEnumerator AfterCheckUI()
        {
            // The panel starts hidden. Panel must be assigned before the menu is clicked, because
            // EditorMenuUI.onMenuStateChanged calls Panel.DrawMenu.
            menuPanel.Element.gameObject.SetActive(false);
            yield return NOD();
            (Element as EditorMenuUI).Panel = menuPanel.Item;
        }
    }
}

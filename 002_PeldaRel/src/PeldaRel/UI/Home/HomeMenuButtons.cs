/*
 * Builds the home menu button: a 20x19 blank UI holding a hidden MenuList child, whose item is
 * handed to the button UI after the UI check.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel.UI.EditorUI;

namespace PeldaRel.UI.Home
{
    class HomeMenuButtons : UGUILayout
    {
        MenuList menuPanel;

        HomeMenuButtonsUI homeMenuUI;

        public HomeMenuButtons() : base("菜单",
            UGUILayoutOptions.AutoLayoutElement())
        {
            menuPanel = new MenuList();
            // Added as a child so that the framework creates its UI along with this layout.
            AddElements(menuPanel);
        }

        protected override IEnumerator CreateElements()
        {
            yield return null;

            Element = homeMenuUI = CreateBlankInstance<HomeMenuButtonsUI>();
            Element.Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 20);
            Element.Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 19);

            UpdateGUIOptions();
        }

        /// <summary>
        /// 检查之后
        /// </summary>
        protected override IEnumerator AfterCheckUI()
        {
            yield return null;
            // Depends on menuPanel.Element having been created by the time this runs. The list
            // starts hidden.
            menuPanel.Element.gameObject.SetActive(false);

            homeMenuUI.menuListPanel = menuPanel.Item;
        }
    }
}

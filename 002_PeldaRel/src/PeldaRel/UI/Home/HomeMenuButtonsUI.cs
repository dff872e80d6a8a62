/*
 * Home menu bar that takes its entries from HomePageUI.Menu and draws the active menu into
 * menuListPanel, or clears the panel's menu when not focused.
 */
using QualaDex.Menu;
using UnityGUIFramework.Core;
using UnityEngine.UI;
using UnityEngine;
using PeldaRel.UI.EditorUI;
using PeldaRel.UI.Common;

namespace PeldaRel.UI.Home
{
    class HomeMenuButtonsUI : MenuUI
    {
        internal MenuListPanel menuListPanel;

        private void Update()
        {
            // Drops focus once the list panel is no longer active in the hierarchy, so the bar
            // does not stay focused with no menu on screen.
            if (isFocused && !menuListPanel.gameObject.activeInHierarchy)
            {
                isFocused = false;
            }
        }

        protected override IMenuProvider GetMenuProvide()
        {
            return HomePageUI.Menu;
        }
        protected override void onMenuStateChanged()
        {
            if (!isFocused)
            {
                menuListPanel.DrawHomeMenu(null);
            }
            else
            {
                menuListPanel.DrawHomeMenu(currentActived);
            }
        }
    }
}

/*
 * A popup block that hosts a MenuListPanel. The constructor names it and adds two background
 * layers from the "MenuPanelColors" profile, a fill and then an outline. After its UI is checked,
 * the block is anchored at the parent's bottom-left corner with a top-left pivot and moved 5 px
 * down.
 */
using System.Collections;
using UnityEngine;
using PeldaRel.UI.Common;
using QualaDex.Serializable;

namespace PeldaRel.UI.EditorUI
{
    /// <summary>
    /// 菜单
    /// </summary>
    public class MenuList : PopupBlock<MenuListPanel>
    {
        public MenuList()
        {
            name = "菜单面板";
            var colors = AM3D.program.App.Setting.Get<ColorProfile>("MenuPanelColors");
            AddCustomOptions(UnityGUIFramework.Core.UGUILayoutOptions.Background(colors["Background"], "BackGround_Rect_8"));
            AddCustomOptions(UnityGUIFramework.Core.UGUILayoutOptions.Background(colors["Outline"], "BackGround_RectBox_8"));
        }
        protected override IEnumerator AfterCheckUI()
        {
            this.Rect.anchorMin = this.Rect.anchorMax = Vector2.zero;
            this.Rect.pivot = Vector2.up;
            this.Rect.anchoredPosition = Vector2.down * 5;
            yield return this.NOD();
        }
    }
}

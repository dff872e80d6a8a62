/*
 * Provides a help button that toggles a shortcut key view. HelpButtonInRes builds the button
 * element with its icon, its colours and an optional tooltip. The inner HelpButtonInResUI flips an
 * active flag on each pointer down, recolours the icon and shows or hides the target view to
 * match. The target can be set before or after the element exists: the layout stores it and hands
 * it to the button once the button is created.
 */
using System.Collections;
using PeldaRel.UI.ShortcutKey;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.EditorUI
{
    /// <summary>
    /// 快捷键信息按钮的真正具体交互工作
    /// </summary>
    class HelpButtonInResUI : Interactable
    {
        internal Image Image;
        internal Color DeactiveColor;
        internal Color ActiveColor;
        private ShortcutKeyView target;
        private bool isActived;

        protected override void onPointerDown()
        {
            // Each press toggles the state, so a second press hides the view again and restores
            // the inactive colour.
            isActived = !isActived;
            onStateChanged();
        }

        internal void setTarget(ShortcutKeyView target)
        {
            this.target = target;
        }

        private void onStateChanged()
        {
            Image.color = isActived ? ActiveColor : DeactiveColor;
            // If no target is set, a press still changes the colour but shows nothing.
            target?.SetVisible(isActived);
        }
    }

    /// <summary>
    /// 快捷键信息按钮
    /// </summary>
    public class HelpButtonInRes : UGUILayout 
    {
        private HelpButtonInResUI Btn;
        private ShortcutKeyView target; // 为储存后续如果参数进行重置
        private string tip;
        
        // 目标参数:tip
        public HelpButtonInRes(string name, string tip, params UGUILayoutOption[] opts) : base(name, opts)
        {
            this.tip = tip;
        }

        protected override IEnumerator CreateElements()
        {        
            Element = Btn = CreateBlankInstance<HelpButtonInResUI>();
            var hsprite = ResMgr.Load<Sprite>("HelpQuickKeys");
            var im = Btn.Image = Btn.RawComponent<Image>();
            {
                im.sprite = hsprite;
                var ac = (Btn.ActiveColor = ResMgr.GenericColors["ActiveToggle"]); // 选中后的颜色
                var de = (Btn.DeactiveColor = ResMgr.GenericColors["DeactiveToggle"]); // 默认的颜色
                im.color = de; // 处理默认颜色
            }

            yield return base.NOD(); 
        
            // This covers SetTarget calls made before the button existed, when Btn was still null
            // and the forwarding below was skipped.
            if (target != null)
            {//参数已经交给1和2关心
                Btn.setTarget(target);
            }
            if (!string.IsNullOrWhiteSpace(tip))
            {
                // A null, empty or whitespace tip adds no tooltip component.
                Element.gameObject.AddComponent<TipsContent>().tips = tip;
            }

            UpdateGUIOptions();
        }

        #region 对上的开放接口
        internal void SetTarget(ShortcutKeyView helpInfos)
        {
            target = helpInfos;
            // Before CreateElements has run, Btn is null and the target is only stored.
            Btn?.setTarget(target); // 交给1
        }

        #endregion
    }
}

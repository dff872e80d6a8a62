/*
 * A navigation toggle that tints its icon and label by state, using colors from the `Colors`
 * setting profile.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using QualaDex.Serializable;

namespace PeldaRel.UI.EditorUI
{
    class ResourceTypeToggle : ToggleUI
    {

        internal void SetIconComponent(UnityEngine.UI.Image img) { Icon = img; }
        internal void SetLabelComponent(UnityEngine.UI.Text text) { label = text; }
        [SerializeField]
        private UnityEngine.UI.Image Icon;
        [SerializeField]
        private UnityEngine.UI.Text label;

        // 组件颜色设置
        private Color normal;
        private Color hovered;
        private Color actived;

        /// <summary>
        /// Colors are read before the listener is added, and are then applied once to match the
        /// toggle's starting `IsOn`, because no state change has fired yet.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            var C = AM3D.program.App.Setting.Get<ColorProfile>("Colors");
            normal = C["Toggle待机"];
            hovered = C["Toggle感应状态"];
            actived = C["Toggle激活"];
            onStateChanged.AddListener(toggleStateChanged);

            if (IsOn)
            {
                toggleStateChanged(ToggleState.Actived);
            }
            else
            {
                toggleStateChanged(ToggleState.Normal);
            }

        }

        /// <summary>
        /// Each change fades over 0.125 s, ignoring time scale and including alpha. Any state not
        /// listed keeps the normal color.
        /// </summary>
        private void toggleStateChanged(ToggleState state)
        {
            // Apply graphical component color states.
            Color tintColor = normal;
            switch (state)
            {
                case ToggleState.Normal: tintColor = normal; break;
                case ToggleState.Hover: tintColor = hovered; break;
                case ToggleState.Actived: tintColor = actived; break;
            }

            Icon.CrossFadeColor(tintColor, 0.125f, true, true);
            label.CrossFadeColor(tintColor, 0.125f, true, true);
        }

        /// <summary>
        /// The object is renamed to the display name. The icon sprite is loaded by prefix plus the
        /// key, and native size is applied only if a sprite was found.
        /// </summary>
        internal void UpdateDetails(string icon, string name)
        {
            label.text = name;
            label.color = Color.white;
            this.name = name;

            Icon.sprite = ResMgr.Load<Sprite>("Editor_NavIcon_" + icon);
            if (Icon.sprite)
                Icon.SetNativeSize();
        }


    }
}

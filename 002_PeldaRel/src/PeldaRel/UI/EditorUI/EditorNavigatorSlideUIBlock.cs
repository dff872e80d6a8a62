/*
 * Colors a navigator tab's icon and label by its toggle state and shows which editor it stands
 * for. Start reads three colors from the "Colors" profile, subscribes toggleStateChanged to
 * onStateChanged and paints the current state at once, so no state change is needed first. After
 * that, each state change fades both graphics to the matching color.
 */
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.EditorUI
{
    public class EditorNavigatorSlideUIBlock : ToggleUI
    {
        [SerializeField] private Graphic Icon;
        [SerializeField] private Text label;
        [SerializeField] private Transform leftpot, rightpot;
        private Color normal;
        private Color hovered;
        private Color actived;
        protected override void Start()
        {
            base.Start();
            var colors = AM3D.program.App.Setting.Get<ColorProfile>("Colors");
            normal = colors["Toggle待机"];
            hovered = colors["Toggle感应状态"];
            actived = colors["Toggle激活"];
            onStateChanged.AddListener(toggleStateChanged);
            // A white base color matters because CrossFadeColor tints the canvas renderer, and
            // that tint is multiplied by the graphic's own color; any other base would skew every
            // profile color.
            Icon.color = label.color = Color.white;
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
        /// 发送点击(为了解决新手引导)
        /// </summary>
        public void SendClick()
        {
            // Sends a press through the same path a real pointer down takes, so outside code can
            // drive the tab.
            onPointerDown();
        }
        private void toggleStateChanged(ToggleState state)
        {
            // Unknown states fall to the default branch and keep the normal color.
            Color color = normal;
            switch (state)
            {
                case ToggleState.Normal:
                    color = normal;
                    break;
                case ToggleState.Hovered:
                    color = hovered;
                    break;
                case ToggleState.Actived:
                    color = actived;
                    break;
                default:
                    break;
            }
            // Both fades last 0.125 s, ignore time scale and include alpha.
            Icon.CrossFadeColor(color, 0.125f, true, true);
            label.CrossFadeColor(color, 0.125f, true, true);
        }
        /// <summary>
        /// 设置激活的编辑器名
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="index"></param>
        internal void SetActivedEditor(MovieDirectorEditorBase editor, int index)
        {
            // The label reads the index, a dot and the editor's panel name, e.g. index 2 gives "2.
            // " followed by that name.
            label.text = $"{index}. {editor.PropertyPanelName}";
        }
        internal void SetNavState(bool tA, bool tB)
        {
            // Each marker shows only when its flag is false; a missing marker is skipped.
            leftpot?.gameObject.SetActive(!tA);
            rightpot?.gameObject.SetActive(!tB);
        }
    }
}

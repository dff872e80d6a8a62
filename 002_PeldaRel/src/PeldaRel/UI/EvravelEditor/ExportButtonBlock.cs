/*
 * A clickable label prefab that raises onChanged with true on every pointer-down. Start applies
 * the preset text color, and onGraphicStateChanged switches to the active color only while isON is
 * set. The pointer enter and exit handlers do nothing.
 */
using QualaDex.Events;
namespace PeldaRel.UI.EvravelEditor
{
    using QualaDex.Serializable;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using UnityGUIFramework.Core;
    using UnityGUIFramework.Essential;

    /// <summary>
    /// 按钮
    /// </summary>
    [Alias(prefabName = "EditorUI/ExportUI/ExportButtonBlock")]
    public class ExportButtonBlock : UIElement, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        [SerializeField] private Text label;
        /// <summary>
        /// Listeners receive the value passed to SetToggleActive; ExportButton subscribes here.
        /// </summary>
        public UnityEngine.Events.UnityEvent<bool> onChanged = new UnityBoolEvent();
        private bool isON = false;
        private bool isHovered = false;
        private Color activedColor = Color.white;
        public bool IsOn { get { return isON; } }
        protected override void Start()
        {
            // Runs when the prefab starts, so it overrides any label color set before then.
            label.color = AM3D.program.App.Setting.Get<UGUITextPreset>("NormalTextStyle").color;
            onGraphicStateChanged();
        }

        private void onGraphicStateChanged()
        {
            if (isON)
            {
                label.color = activedColor;
            }
        }
        /// <summary>
        /// Only the visible text changes; onChanged and the colors are left alone.
        /// </summary>
        internal void SetArgs(string label)
        {
            this.label.text = label;
        }

        /// <summary>
        /// Refreshes the label color from isON first, then forwards value unchanged to every
        /// onChanged listener.
        /// </summary>
        public void SetToggleActive(bool value)
        {
            onGraphicStateChanged();
            onChanged?.Invoke(value);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            SetToggleActive(true);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {

        }

        public void OnPointerExit(PointerEventData eventData)
        {

        }
    }
}

/*
 * Toggle component that holds an on/off value and derives a display state from that value and from
 * the pointer state inherited from Interactable. Pointer down turns the toggle on. SetIsOn raises
 * onValueChanged only on a real change, and onStateChanged fires only when the derived state
 * differs from the last one. Precedence is disabled, then on, then the pointer state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Core;
namespace UnityGUIFramework.Essential
{
    /// <summary>
    /// 该脚本用于Toggle对象安装（当然也可以自行修改）
    /// </summary>
    public class ToggleUI : Interactable
    {

        private ToggleState curr;

        /// <summary>
        /// 供业务开发者监听的事件
        /// </summary>
        public UnityEvent<bool> onValueChanged = new toggleSelectChangeEvent();
        public UnityEvent<ToggleState> onStateChanged = new toggleStateChangeEvent();

        bool m_IsCheckOn;
        public bool IsOn
        {
            get
            {
                return m_IsCheckOn;
            }
        }


        bool isDisabled = false;


        protected override void Start()
        {
            onGraphicStateChanged.AddListener(pointerStateChanged);
            onValueChanged.AddListener(valueChanged);
            pointerStateChanged(GraphicState.None);

        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Resetting to Unknow guarantees the next computed state differs, so listeners receive
            // the current state on every enable.
            curr = ToggleState.Unknow;
            pointerStateChanged(GraphicState.None);
        }

        private void valueChanged(bool arg0)
        {
            pointerStateChanged(GraphicState);
        }

        private void pointerStateChanged(GraphicState pointerState)
        {

            if (isDisabled)
            {
                join(ToggleState.Disabled);
                return;
            }
            if (IsOn)
            {
                join(ToggleState.Actived);
                return;
            }
            // Any of these pointer states maps to Hovered; a value outside the listed cases falls
            // through to Unknow.
            switch (pointerState)
            {
                case GraphicState.None:
                    join(ToggleState.Normal);
                    return;
                case GraphicState.Pointed:
                case GraphicState.PointerDown:
                case GraphicState.SelectedOn:
                case GraphicState.PointerDrag:
                    join(ToggleState.Hovered);
                    return;
            }

            join(ToggleState.Unknow);
        }
        void join(ToggleState state)
        {
            if (curr != state)
            {
                curr = state;
                onStateChanged.Invoke(curr);
            }
        }
        public Toggle Toggle
        {
            get
            {
                return toggle;
            }
        }
        Toggle toggle;
        /// <summary>
        /// Only turns the toggle on, so pressing a toggle that is already on changes nothing; a
        /// toggle leaves the on state through SetIsOn(false), as its group does.
        /// </summary>
        protected override void onPointerDown()
        {
            SetIsOn(true);
        }

        /// <summary>
        /// Stores the owning Toggle for the Toggle property; Toggle.checkMe calls this after each
        /// check.
        /// </summary>
        internal virtual void UpdateInfo(Toggle toggle)
        {
            this.toggle = toggle;


        }
        public void SetIsOn(bool isActived)
        {
            if (isActived != this.IsOn)
            {
                m_IsCheckOn = isActived;
                onValueChanged.Invoke(IsOn);
            }
        }
        class toggleSelectChangeEvent : UnityEvent<bool>
        {

        }
        class toggleStateChangeEvent : UnityEvent<ToggleState>
        {

        }
    }
}

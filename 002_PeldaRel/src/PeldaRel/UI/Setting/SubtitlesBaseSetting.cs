/*
 * Shared base for the collapsible subtitle style sections. The non-generic part tracks the on/off
 * state, resizes the section between a 26-unit collapsed height and MaxHeight, and reports each
 * resize through onRefreshSize. The generic part holds the edited Value and forwards switch
 * changes to RefreshData and to a lazily created UnityEvent that carries the new state and the
 * value.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Setting
{
    public class SubtitlesBaseSetting : MonoBehaviour
    {
        [SerializeField]
        protected RectTransform rect;
        [SerializeField]
        protected TextSwitchElement onOff;
        [SerializeField]
        protected bool isOn;
        [SerializeField]
        protected float MaxHeight;

        public Action onRefreshSize;

        public float Height => rect.sizeDelta.y;

        protected virtual void DrawOnOff(bool value)
        {
            SetVisible(value);
        }

        public virtual void SetVisible(bool value)
        {
            isOn = value;
        }

        protected void Refresh()
        {
            Vector3 pos = rect.position;
            // The collapsed height is fixed at 26; the world position read before resizing is
            // written back afterwards.
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, isOn ? MaxHeight : 26f);
            rect.position = pos;
            onRefreshSize?.Invoke();
        }
    }

    public class SubtitlesBaseSetting<T> : SubtitlesBaseSetting
    {
        public T Value;
        public Action<T> RefreshData;

        private SettingToggleSwitchEvent onToggleSwitched;

        internal SettingToggleSwitchEvent OnToggleSwitched
        {
            get
            {
                if (onToggleSwitched == null)
                {
                    onToggleSwitched = new SettingToggleSwitchEvent();
                }
                return onToggleSwitched;
            }
        }

        protected override void DrawOnOff(bool value)
        {
            base.DrawOnOff(value);
            RefreshData?.Invoke(Value);
            // Uses the backing field, so nothing is raised until some caller has read
            // OnToggleSwitched and created the event.
            onToggleSwitched?.Invoke(value, Value);
        }

        public virtual void SetData(T value)
        {
            Value = value;
            // The switch shows the stored isOn state, not anything inside value.
            onOff.SetSelect(isOn);
        }

        internal class SettingToggleSwitchEvent : UnityEvent<bool, T>
        {
        }
    }
}

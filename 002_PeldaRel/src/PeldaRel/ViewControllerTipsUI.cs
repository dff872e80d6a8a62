/*
 * Shows a short-lived operation-tips overlay: ShowTips activates it, picks which tip group is
 * visible for the input type and sets an expiry time that Update checks each frame. The speed text
 * shows either the mode, fixed or automatic, or the numeric speed, and RunAlign pins the panel
 * across the top of its parent.
 */
using UnityEngine;
using PeldaRel.Module;
using UGUIElement = UnityGUIFramework.Core.UIElement;
using UnityEngine.UI;

namespace PeldaRel
{
    [Alias(prefabName = "EditorUI/UserInput/Operate Tips Area")]
    class ViewControllerTipsUI : UnityGUIFramework.Core.UIElement
    {
        [SerializeField] Transform WheelTips;
        [SerializeField] Transform MouseGroup;
        [SerializeField] Transform ButtonLeftTips;
        [SerializeField] Transform ButtonRightTips;
        [SerializeField] Transform OnControlTips;
        [SerializeField] Text SpeedText;

        float life;
        public void SetSpeed(float speed)
        {
            // One decimal place, so a speed of 2 shows as "操作速度 : 2.0 X".
            SpeedText.text = string.Format("操作速度 : {0:0.0} X", speed);
        }

        public void SetSpeedAuto()
        {
            SpeedText.text = "速度: 自动模式";
        }
        public void SetSpeedFixed()
        {
            SpeedText.text = "速度: 固定模式";
        }

        public void ShowTips(InputAxisType type)
        {
            gameObject.SetActive(true);
            // Each call restarts the timer: 1 second, or 3 seconds for the setting tips.
            life = Time.time + 1f;
            var setting = type == InputAxisType.Setting;
            OnControlTips.gameObject.SetActive(setting);
            MouseGroup.gameObject.SetActive(!setting);
            if (setting)
            {
                // Setting tips return early without touching the individual mouse tips.
                life += 2f;
                return;
            }
            WheelTips.gameObject.SetActive(type == InputAxisType.MouseWheel);
            ButtonLeftTips.gameObject.SetActive(type == InputAxisType.MouseLeft);
            ButtonRightTips.gameObject.SetActive(type == InputAxisType.MouseRight);
        }

        private void Update()
        {
            // Update only runs while the object is active, so once hidden it stays hidden until
            // ShowTips reactivates it.
            if (life < Time.time)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 对齐到顶部
        /// </summary>
        public void RunAlign()
        {
            var rect = Rect;

            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.one;
            rect.pivot = Vector2.up;

            // Makes a full-width strip anchored to the top edge and extending 200 units downward.
            rect.offsetMin = Vector2.down * 200;
            rect.offsetMax = Vector2.zero;
        }

        internal void SetSpeed(ControlSpeed current, float speed)
        {
            // Values other than the listed ones leave the speed text unchanged.
            switch (current)
            {
                case ControlSpeed.Fixed:
                    SetSpeedFixed();
                    break;
                case ControlSpeed.Auto:
                    SetSpeedAuto();
                    break;
                case ControlSpeed.VerySlow:
                case ControlSpeed.MiddleSlow:
                case ControlSpeed.Slow:
                case ControlSpeed.CloseToNormal:
                case ControlSpeed.Normal:
                case ControlSpeed.AboveNormal:
                case ControlSpeed.MiddleFast:
                case ControlSpeed.Fast:
                case ControlSpeed.VeryFast:
                case ControlSpeed.ExtremelyFast:
                    SetSpeed(speed);
                    break;
            }
        }

        internal void SetControlEnableTips(bool ableToSetting)
        {
            
        }
    }
}

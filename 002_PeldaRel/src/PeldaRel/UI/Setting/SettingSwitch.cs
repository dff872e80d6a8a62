/*
 * Toggle switch whose knob icon slides between x = -7 and x = 7 and cross-fades between two colors
 * over duration seconds. Pointer down flips select and reports it through onDrawSelect, while
 * SetSelect changes it without notifying. Both, like OnEnable, call checkToggleAnimate, which
 * restarts the timing and starts pingpongAnimate only if no animation is running.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.Setting
{
    public class SettingSwitch : Interactable
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private float duration = 0.125f;
        [SerializeField]
        private bool select;
        [SerializeField]
        private Color noneColor;
        [SerializeField]
        private Color selectColor;

        public Action<bool> onDrawSelect;

        Vector2 lastPosition;
        Vector2 endPositon;
        float endTime;
        IEnumerator animCoroutine;
        protected override void OnEnable()
        {
            checkToggleAnimate();
        }
        protected override void onPointerDown()
        {
            select = !select;
            onDrawSelect?.Invoke(select);
            checkToggleAnimate();
        }
        public void SetSelect(bool value)
        {
            select = value;
            checkToggleAnimate();
        }
        private void checkToggleAnimate()
        {
            icon.CrossFadeColor(select == false ? noneColor : selectColor, this.duration, false, true);

            // Toggling mid-animation restarts from the knob's current position with a fresh end
            // time, and the running coroutine picks up the new values.
            this.endTime = Time.time + duration;
            this.lastPosition = icon.rectTransform.anchoredPosition;
            this.endPositon = Vector2.right * 7 * (select == false ? -1 : 1);
            if (animCoroutine == null)
            {
                animCoroutine = this.pingpongAnimate();
                CoroutineProcessor.Begin(animCoroutine, "anim_toggle");
            }
        }
        IEnumerator pingpongAnimate()
        {
            var line = icon.rectTransform;
            while (endTime > Time.time)
            {
                // process is the fraction already done: with duration 0.125 and 0.05 s left, 0.05
                // / 0.125 = 0.4, so the knob sits 0.6 of the way.
                float elapsed = endTime - Time.time;
                float process = elapsed / duration;
                process = 1 - Mathf.Clamp01(process);

                Vector2 distance = endPositon - lastPosition;
                line.anchoredPosition = lastPosition + distance * process;
                yield return new WaitForEndOfFrame();
            }
            // Snaps to the exact end and clears the handle so the next toggle starts a new
            // coroutine.
            line.anchoredPosition = Vector2.right * 7 * (select == false ? -1 : 1);
            animCoroutine = null;
        }
    }
}

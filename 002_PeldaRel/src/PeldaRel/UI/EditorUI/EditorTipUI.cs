/*
 * Shows a one-line editor tip with an optional finish button. Initialize sets the text, the
 * button's visibility and the callback, then starts a coroutine that resizes the panel around the
 * text. The finish button runs the stored callback, and does nothing when none was given.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    /// <summary>
    /// 编辑器提示UI
    /// </summary>
    [Alias(prefabName = "EditorUI/TitleBar/EditorTip")]
    class EditorTipUI : UIElement
    {
        [SerializeField]
        private Button finish;
        [SerializeField]
        private RectTransform tipUIRect, iconRect, finishRect;
        [SerializeField]
        private Text tip;
        private System.Action callback;
        protected override void Start()
        {
            finish.onClick.AddListener(OnFinish);
        }
        public void Initialize(string text, bool isShow, System.Action callback)
        {
            tip.text = text;
            finish.gameObject.SetActive(isShow);
            this.callback = callback;
            // Each call starts its own relayout coroutine, so the layout catches up with the
            // latest text at the end of the frame.
            CoroutineProcessor.Begin(UpdatePosition(), "更新编辑提示位置");
        }
        /// <summary>
        /// 更新编辑提示位置
        /// </summary>
        /// <returns></returns>
        private IEnumerator UpdatePosition()
        {
            // Waits so the new text's preferred width and rects are up to date before measuring.
            yield return new WaitForEndOfFrame();
            // The finish button sits 20 px after the end of the text.
            finishRect.anchoredPosition = new Vector2(tip.rectTransform.anchoredPosition.x + tip.preferredWidth + 20, 0);
            // Width is icon + 3 + text width + 20 + finish width; the finish width counts even
            // when the button is hidden.
            tipUIRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, iconRect.rect.width + 3 + tip.rectTransform.rect.width + 20 + finishRect.rect.width);
            if (finish.gameObject.activeInHierarchy)
            {
                tipUIRect.anchoredPosition = Vector2.zero;
            }
            else
            {
                // Without the finish button, the panel is shifted 33 px right.
                tipUIRect.anchoredPosition = new Vector2(33f, 0);
            }
        }
        /// <summary>
        /// 完成
        /// </summary>
        private void OnFinish()
        {
            callback?.Invoke();
        }
    }
}

/*
 * Shows a pooled message box with a text, an image and up to three buttons. Initialize picks a
 * layout from the button count: it sets the image's lower inset and which buttons are active, then
 * splits the operation bar's width among the visible buttons and stores their callbacks. Start
 * binds each button to the matching stored callback. The close button asks the shared
 * MessageBoxViewUI to erase this box. The pool calls Prepare and Recycle to show and hide the box.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    [Alias(prefabName = "EditorUI/SceneViewUI/ImageMessageBox")]
    class ImageMessageBoxUI : UIElement, IObjectPoolObject
    {
        /// <summary>
        /// Shared by every box; Close goes through it, so it must be set before any box is closed.
        /// </summary>
        internal static MessageBoxViewUI MessageBoxViewUI;

        [SerializeField]
        Text messageText;
        [SerializeField]
        Text leftButtonText, midButtonText, rightButtonText;

        [SerializeField]
        Button closeButton;
        [SerializeField]
        Button leftButton, midButton, rightButton;

        [SerializeField]
        RawImage rawImage;

        [SerializeField]
        RectTransform rawImageRT, operationBarRT;
        [SerializeField]
        RectTransform leftButtonRT, midButtonRT, rightButtonRT;

        /// <summary>
        /// Initialize assigns only the callbacks for the buttons it makes visible.
        /// </summary>
        Action leftButtonCallback, midButtonCallback, RightButtonCallback;

        public void OnInstantiate()
        {
            EvravelDebug.Log("在实例化图像消息盒子后");
        }

        public void Prepare()
        {
            // Moves the box to the end of its siblings so it draws above earlier boxes.
            transform.SetAsLastSibling();
            gameObject.SetActive(true);
        }

        public void Recycle()
        {
            gameObject.SetActive(false);
        }

        public void Initialize(string message, Texture texture, params MessageButtonArgument[] buttonArguments)
        {
            // The GameObject is renamed to the message as well.
            name = messageText.text = message;
            VisionHelper.SetTextEllipsis(messageText, message);
            rawImage.texture = texture;

            // With no buttons the image reaches down to 7 units from the bottom; every layout with
            // buttons raises it to 35 to leave room for the bar.
            if (buttonArguments == null || buttonArguments.Length == 0)
            {
                InitializeVariableUI(new Vector2(10f, 7f), false, false, false);
            }
            else if (buttonArguments.Length == 1)
            {
                InitializeVariableUI(new Vector2(10f, 35f), false, false, true);

                // A single button takes the whole bar width.
                rightButtonRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, operationBarRT.rect.width);
                rightButtonText.text = buttonArguments[0].DisplayText;
                RightButtonCallback = buttonArguments[0].Callback;
            }
            else if (buttonArguments.Length == 2)
            {
                InitializeVariableUI(new Vector2(10f, 35f), true, false, true);

                // Two buttons share the width minus one 4-unit gap, e.g. a 204-wide bar gives 100
                // each.
                leftButtonRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (operationBarRT.rect.width - 4f) / 2f);
                rightButtonRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (operationBarRT.rect.width - 4f) / 2f);

                leftButtonText.text = buttonArguments[0].DisplayText;
                leftButtonCallback = buttonArguments[0].Callback;
                rightButtonText.text = buttonArguments[1].DisplayText;
                RightButtonCallback = buttonArguments[1].Callback;
            }
            else if (buttonArguments.Length == 3)
            {
                InitializeVariableUI(new Vector2(10f, 35f), true, true, true);

                // Three buttons share the width minus two 4-unit gaps, e.g. a 308-wide bar gives
                // 100 each.
                leftButtonRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (operationBarRT.rect.width - 8f) / 3f);
                midButtonRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (operationBarRT.rect.width - 8f) / 3f);
                rightButtonRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (operationBarRT.rect.width - 8f) / 3f);

                leftButtonText.text = buttonArguments[0].DisplayText;
                leftButtonCallback = buttonArguments[0].Callback;
                midButtonText.text = buttonArguments[1].DisplayText;
                midButtonCallback = buttonArguments[1].Callback;
                rightButtonText.text = buttonArguments[2].DisplayText;
                RightButtonCallback = buttonArguments[2].Callback;
            }
            else
            {
                // With more than three buttons, only the text and image change; the buttons keep
                // their earlier layout.
                EvravelDebug.LogError("暂不支持显示3个按钮以上");
            }
        }

        private void InitializeVariableUI(Vector2 offsetMin, bool leftButtonStatus,
            bool midButtonStatus, bool rightButtonStatus)
        {
            // offsetMin moves the image's lower-left corner inward from its anchors.
            rawImageRT.offsetMin = offsetMin;
            leftButton.gameObject.SetActive(leftButtonStatus);
            midButton.gameObject.SetActive(midButtonStatus);
            rightButton.gameObject.SetActive(rightButtonStatus);
        }

        protected override void Start()
        {
            closeButton.onClick.AddListener(Close);

            leftButton.onClick.AddListener(OnClickLeftButton);
            midButton.onClick.AddListener(OnClickMidButton);
            rightButton.onClick.AddListener(OnClickRightButton);
        }

        #region 交互逻辑
        private void Close()
        {
            MessageBoxViewUI.EraseMessageBox(this);
        }

        private void OnClickLeftButton()
        {
            // Invokes directly whatever Initialize last stored for this button.
            leftButtonCallback.Invoke();
        }
        private void OnClickMidButton()
        {
            midButtonCallback.Invoke();
        }
        private void OnClickRightButton()
        {
            RightButtonCallback.Invoke();
        }
        #endregion
    }
}

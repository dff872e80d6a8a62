/*
 * Pooled text message box. Prepare brings it to the front and shows it, and Recycle hides it.
 * Initialize sizes the text and the box from the measured message width and colours the icon by
 * message type. The close button asks the static owning view to erase this box.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    [Alias(prefabName = "EditorUI/SceneViewUI/TextMessageBox")]
    internal class TextMessageBoxUI : UIElement, IObjectPoolObject
    {
        internal static MessageBoxViewUI MessageBoxViewUI;
        
        [SerializeField]
        private RectTransform textMessageBoxRT;
        [SerializeField]
        private RectTransform messageRT;
        [SerializeField]
        private Text message;
        [SerializeField]
        private Image icon;
        [SerializeField] 
        private Button close;
        public void OnInstantiate()
        {
            
        }

        public void Prepare()
        {
            // Moving to last sibling draws a reused box above its siblings.
            transform.SetAsLastSibling();
            gameObject.SetActive(true);
        }

        public void Recycle()
        {
            gameObject.SetActive(false);
        }

        public void Initialize(string message, MessageType messageType)
        {
            // The GameObject name is set to the message as well as the text, which makes each
            // pooled instance show its content in the hierarchy.
            name = this.message.text= message;
            
            VisionHelper.MesureString(this.message, message, out var texWidth, out var texHeight);

            // Text wider than twice the base width (190) is capped at 190 and shortened with an
            // ellipsis. The box then becomes 147 + 95 = 242.
            if (texWidth > originalTextWidth * 2)
            {
                messageRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, originalTextWidth * 2);
                textMessageBoxRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, originalBoxWidth + originalTextWidth);
                VisionHelper.SetTextEllipsis(this.message, this.message.text);
            }
            else if (texWidth > originalTextWidth)
            {
                // For a width between 95 and 190 the text gets its measured width and the box
                // grows by the extra amount. For example, 150 gives a box width of 147 + 150 − 95
                // = 202.
                messageRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, texWidth);
                textMessageBoxRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, originalBoxWidth + texWidth - originalTextWidth);
            }
            else
            {
                messageRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, originalTextWidth);
                textMessageBoxRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, originalBoxWidth);
            }
            
            // Message gives white, Warning gives orange, and every other type gives red.
            if (messageType == MessageType.Message)
            {   
                icon.color = new Color(1f, 1f, 1f);
            }
            else if (messageType == MessageType.Warning)
            {
                icon.color = new Color(1f, 0.65f, 0f);
            }
            else
            {
                icon.color = new Color(1f, 0f, 0f);
            }
        }

        
        /// <summary>
        /// Base sizes used by Initialize. Being field initializers, they are set before any call to
        /// Initialize.
        /// </summary>
        private float originalBoxWidth = 147;
        private float originalTextWidth = 95;

        protected override void Start()
        {
            close.onClick.AddListener(Close);
        }

        private void Close()
        {
            // Goes through the view so that the pool, the lists, the cursor and the positions of
            // the boxes below are all updated together.
            MessageBoxViewUI.EraseMessageBox(this);
        }
    }
}

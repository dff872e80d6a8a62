/*
 * A scroll container that keeps a Scrollbar and a content RectTransform in step. Update re-syncs
 * the bar whenever the content height or the panel height changes. Dragging the bar moves the
 * content, and scroll deltas from the base table move the content within range and update the bar.
 * The offset is content.anchoredPosition.y, running from 0 to content height minus panel height.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PeldaRel.UI.TTS;
using PeldaRel.UI;
using PeldaRel.Properties;
using PeldaRel.Properties.Core;
using PeldaRel.Datas;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Part/Panel/StatsPanel")]
    public class ScrollbarPanel : InteracScrollTable
    {

        [SerializeField]
        public RectTransform content;
        [SerializeField]
        private Scrollbar scrollbar;

        private float oldHeight;
        private float lastContentHash;


        protected override void Start()
        {
            scrollbar.onValueChanged.AddListener(DrawBarValue);
            onScrollChanged.AddListener(OnDrawBar);
        }

        public void SetContent(RectTransform content)
        {
            this.content = content;
            // The content is moved to the world origin and its width is matched to the panel,
            // while its height is kept.
            content.position = Vector3.zero;
            content.sizeDelta = new Vector2(Rect.rect.width, content.sizeDelta.y);
        }

        protected void Update()
        {
            // The content height is compared through its hash, so any change in height triggers
            // RefreshBar.
            var hash = content.rect.height.GetHashCode();
            if (lastContentHash != hash)
            {
                lastContentHash = hash;
                RefreshBar();
            }
            if (oldHeight != Rect.rect.height)
            {
                oldHeight = Rect.rect.height;
                RefreshBar();
            }
        }

        private void RefreshBar()
        {
            // When the content fits inside the panel, the bar size becomes 0 and the offset is
            // reset to 0.
            if (Rect.rect.height >= content.rect.height)
            {
                scrollbar.size = 0;
                content.anchoredPosition = new Vector2(0, 0);
                return;
            }
            // Example: a panel of 200 and content of 800 give size 0.25 and max 600, and an offset
            // of 300 gives value 0.5. If the content has shrunk so that offset plus panel exceeds
            // its height, the offset is clamped to max and the value set to 1.
            scrollbar.size = Rect.rect.height / content.rect.height;
            float max = content.rect.height - Rect.rect.height;
            float value = content.anchoredPosition.y / max;
            if (content.anchoredPosition.y + Rect.rect.height > content.rect.height)
            {
                value = 1;
                float yPos = value * max;
                content.anchoredPosition = new Vector2(0, yPos);
            }
            scrollbar.value = value;
        }

        private void DrawBarValue(float value)
        {
            // A bar value from 0 to 1 maps linearly to an offset from 0 to max.
            float max = content.rect.height - Rect.rect.height;
            float yPos = value * max;
            content.anchoredPosition = new Vector2(0, yPos);
        }

        private void OnDrawBar(float scrollDelta)
        {
            float yPos = content.anchoredPosition.y + scrollDelta;
            float min = 0;
            float max = content.rect.height - Rect.rect.height;
            // When the content fits, max is negative and the offset snaps to 0; otherwise the
            // offset is clamped to the range 0 to max.
            if (max < min) yPos = 0;

            else if (yPos < min) yPos = min;
            else if (yPos > max) yPos = max;

            Vector2 anchoredPosition = new Vector2(content.anchoredPosition.x, yPos);
            content.anchoredPosition = anchoredPosition;
            // The zero guard keeps a division by a non-positive range from happening.
            scrollbar.value = max > min ? yPos / (max - min) : 0;
        }


    }
}

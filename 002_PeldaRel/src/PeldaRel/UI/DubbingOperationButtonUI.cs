/*
 * Lays out the dubbing button's icon and label once the default button has been built. Each part
 * is hidden when it is empty; otherwise it is stretched to fill the whole button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI
{
    internal class DubbingOperationButtonUI : ButtonUI
    {
        /// <summary>
        /// Left empty on purpose: with no base call, ButtonUI's own enable logic never runs for
        /// this button.
        /// </summary>
        protected override void OnEnable()
        {
        }

        protected override IEnumerator AfterCreateDefaultButton()
        {
            yield return null;
            if (Icon.sprite == null)
            {
                Icon.gameObject.SetActive(false);
            }
            else
            {
                RectTransform iconRectTransform = Icon.rectTransform;
                // With anchors from 0 to 1 and zero offsets, the icon covers its parent exactly.
                // Sliced lets a nine-sliced sprite stretch without distorting its borders.
                iconRectTransform.anchorMin = Vector2.zero;
                iconRectTransform.anchorMax = Vector2.one;
                iconRectTransform.pivot = Vector2.one * 0.5f;
                iconRectTransform.offsetMin = iconRectTransform.offsetMax = Vector2.zero;
                Icon.type = Image.Type.Sliced;
            }

            if (string.IsNullOrWhiteSpace(txtComponent.text))
            {
                txtComponent.gameObject.SetActive(false);
            }
            else
            {
                // All three color states are white, so hovering or pressing leaves the text color
                // unchanged. Making the label the last sibling draws it on top of the icon.
                var animator = txtComponent.GetComponent<StateColorAnimate>();
                animator.Transition = new ButtonColorBlock()
                {
                    Normal = Color.white,
                    Hovered = Color.white,
                    Actived = Color.white
                };
                
                txtComponent.transform.SetAsLastSibling();
                RectTransform txtRectTransform = txtComponent.rectTransform;
                txtRectTransform.anchorMin = Vector2.zero;
                txtRectTransform.anchorMax = Vector2.one;
                txtRectTransform.pivot = Vector2.one * 0.5f;
                txtRectTransform.offsetMin = txtRectTransform.offsetMax = Vector2.zero;
            }
        }
    }
}

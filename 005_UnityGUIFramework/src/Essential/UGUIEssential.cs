/*
 * Base for elements built on demand. checkMe waits a frame and, only when no element exists, runs
 * the subclass's CreateElements coroutine and then applies the layout options given to the
 * constructor. CreateHoster gives subclasses a centred 100x100 RectTransform under the parent's
 * element, or at scene root when the parent has none.
 */
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;

namespace UnityGUIFramework.Essential
{
    public abstract class UGUIEssential : UGUIElement
    {
        public UGUILayoutOption[] customOptions;
        public UGUIEssential(string name, params UGUILayoutOption[] opts)
        {
            this.name = name;
            customOptions = opts;
        }


        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                yield return CreateElements();
                // Options run after creation so they act on the finished element; a later check
                // skips both steps.
                UpdateOptions();
            }


        }

        protected virtual void UpdateOptions()
        {
            if (customOptions != null)
            {
                foreach (var t in customOptions)
                {
                    t.Apply(this);
                }
            }
        }

        protected abstract IEnumerator CreateElements();
        protected virtual RectTransform CreateHoster()
        {
            RectTransform newRect = new GameObject(name).AddComponent<RectTransform>();
            var parentTransform = Parent?.Element?.transform;
            if (parentTransform)
            {
                newRect.SetParent(parentTransform);
            }
            newRect.localPosition = Vector3.zero;
            newRect.localRotation = Quaternion.identity;
            newRect.localScale = Vector3.one;
            // Centred anchors and pivot, with zero position, place the host in the middle of its
            // parent.
            newRect.anchorMin = newRect.anchorMax = newRect.pivot = Vector2.one * 0.5f;
            newRect.anchoredPosition = Vector2.zero;
            newRect.sizeDelta = new Vector2(100, 100);
            return newRect;
        }
    }
}

/*
 * A button that builds its visual as a DubbingOperationButtonUI component, fills in its text and
 * sprite, and routes that component's click events to the optional callback passed at
 * construction.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using Button = UnityGUIFramework.Essential.Button;

namespace PeldaRel.UI
{
    internal class DubbingOperationButton : Button
    {
        public DubbingOperationButton(string text = "", Sprite icon = null, Action onClick = null, Vector2 size = new Vector2(), bool lockSize = false, params UGUILayoutOption[] opts) : base(text, icon, onClick, size, lockSize, opts)
        {
        }

        protected override IEnumerator CreateElements()
        {
            yield return null;

            var buttonRT = CreateHoster();
            buttonRT.sizeDelta = size;
            // The component is stored both as Element and as buttonComponent, so later steps can
            // reach it through either field.
            Element = buttonComponent = buttonRT.gameObject.AddComponent<DubbingOperationButtonUI>();
            yield return initialGraphics();
            buttonComponent.updateDetails(name, sprite);
            buttonComponent.onPointerClicked.AddListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            callback?.Invoke();
        }
    }
}

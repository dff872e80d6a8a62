/*
 * Wraps one TextToggleBlock as a layout element. checkMe loads the block under the parent's rect
 * one frame later, gives it the label and marks it for auto layout. After that, the callback fires
 * whenever the block turns on. toggle stays null until that load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Animation;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;


namespace PeldaRel.UI.EvravelEditor.Export
{
    public class HeadToggle : UGUIElement
    {
        string label;
        Action<HeadToggle> callback;
        public TextToggleBlock toggle;
        public HeadToggle(string label, Action<HeadToggle> callback)
        {
            this.label = label;
            this.callback = callback;
        }

        protected override IEnumerator checkMe()
        {
            // Waits one frame before reading Parent.Rect.
            yield return null;
            if (Element == null)
            {
                var block = UIMgr.Load<TextToggleBlock>(Parent.Rect);
                block.SetArgs(label); 
				block.onValueChanged.AddListener(ToggleValueChanged);
				UGUILayoutOptions.MarkAsAutoLayoutElement(block.Rect);
                toggle = block;
            }
        }

        private void ToggleValueChanged(bool isOn)
        {
            // Only turning on is reported, and turning off is ignored.
            if(isOn)callback?.Invoke(this);
        }

        /// <summary>
        /// Reads toggle, so this is valid only after checkMe has loaded the block.
        /// </summary>
        public int GetposX()
        {
            return (int)toggle.Rect.localPosition.x;
        }
    }
}	

/*
 * Wraps a loaded slider block as a layout element. The constructor stores the start value and the
 * callback. checkMe builds the block once, after the frame ends, then sets its value, forwards
 * value changes to the callback, applies the stored layout options and applies the width kept by
 * setWidth.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGUIFramework.Animation;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.TTS

{
    public class Slider : UGUIElement
    {
        private float value;
        private Action<float> callback;

        public Slider(float value, Action<float> callback)
        {
            this.value = value;
            this.callback = callback;
            AddGUI(UGUILayoutOptions.AutoLayoutElement());
        }

        private UGUILayoutOption[] customOptions;

        private void AddGUI(params UGUILayoutOption[] opts)
        {
            customOptions = opts;
        }

        /// <summary>
        /// Waiting for the end of the frame lets the parent's rect exist before the block is loaded
        /// into it, and the Element check stops later runs from loading a second block.
        /// </summary>
        protected override IEnumerator checkMe()
        {
            yield return new WaitForEndOfFrame();
            if (!Element)
            {
                var block = UIMgr.Load<SliderBlock>(Parent.Rect);
                block.Slider.value = value;
                block.Slider?.onValueChanged.AddListener(onValueChange);
                Element = block;
                if (customOptions != null)
                    foreach (UGUILayoutOption option in customOptions)
                        option.Apply(this);
                // Before the block exists setWidth can only store the width, so the stored value
                // is applied here.
                setWidth(width);
            }
        }

        private int width;

        public void setWidth(int width)
        {
            this.width = width;
            // Resizes only when the element exists and its width differs; the height is kept.
            if (Element && Element.Rect.sizeDelta.x != width) Element.Rect.sizeDelta = new Vector2(width, Element.Rect.sizeDelta.y);
        }

        private void onValueChange(float value)
        {
            callback?.Invoke(value);
        }
    }
}

/*
 * Horizontal layout with a fixed-width label followed by a slider, forwarding slider changes to
 * the given callback. The constructor builds both children and stores the layout options. Later,
 * checkMe creates the backing GameObject under the parent element, applies those options and gives
 * the slider whatever width remains.
 */
using System;
using System.Collections;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.TTS
{
    public class TextSlider : UGUILayout
    {
        private string text;
        private Label label;
        private Slider slider;
        private float value;
        private int width;
        private System.Action<float> callback;
        private UnityGUIFramework.Core.UGUILayoutOption[] customOptions;
        /// <summary>
        /// The colour profile is read from the app settings for each instance; the label takes one
        /// named entry from it.
        /// </summary>
        private QualaDex.Serializable.ColorProfile colors = AM3D.program.App.Setting.Get<QualaDex.Serializable.ColorProfile>();
        public TextSlider(string label, int width, float value, Action<float> callback)
        {
            name = label;
            text = label;
            this.width = width;
            this.value = value;
            this.callback = callback;
            Init();
            AddGUI(
            UGUILayoutOptions.Size(width: width, height: 30),
            UGUILayoutOptions.AutoLayoutElement(),
            UGUILayoutOptions.AutoLayoutHorizon(padding: 10f)
        );
        }
        private void Init()
        {
            label = new Label(text, colors["TTS高亮颜色"], 13, UnityEngine.FontStyle.Normal, 1f, false, UnityEngine.TextAnchor.MiddleLeft, UnityEngine.HorizontalWrapMode.Overflow, UnityEngine.VerticalWrapMode.Overflow, null, false, true, new UGUILayoutOption[]
            {
                UGUILayoutOptions.Width(width:26),
                UGUILayoutOptions.AutoLayoutElement()
            });
            // onValueChange is passed to the slider, so each change reaches callback, which may be
            // null.
            slider = new Slider(value, onValueChange);
            AddElements(label);
            AddElements(slider);
        }
        private void AddGUI(params UGUILayoutOption[] opts)
        {
            // Options are only stored here and are applied in checkMe, so they take effect when
            // the element is built.
            customOptions = opts;
        }
        private void onValueChange(float value)
        {
            callback?.Invoke(value);
        }
        protected override IEnumerator checkMe()
        {
            // Waits for the end of the frame; if Element already exists, nothing is created or
            // applied.
            yield return new UnityEngine.WaitForEndOfFrame();
            if (Element == null)
            {
                var rect = new UnityEngine.GameObject(name).AddComponent<UnityEngine.RectTransform>();
                var parent = Parent?.Element?.transform;
                if (parent) rect.SetParent(parent);
                Element = rect.gameObject.AddComponent<UnityGUIFramework.Core.UILayout>();
                if (customOptions != null)
                {
                    foreach (var option in customOptions)
                    {
                        option.Apply(this);
                    }
                }
                // Subtracts the 10 padding and the 26-wide label, so a 200-wide row leaves 164 for
                // the slider.
                slider.setWidth(width - 10 - 26);
            }
        }
    }
}

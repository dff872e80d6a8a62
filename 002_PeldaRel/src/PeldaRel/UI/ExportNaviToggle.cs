/*
 * Wraps a toggle block as a layout element. On first check the block is loaded under the parent's
 * rect and given the label and starting state. It calls back with this wrapper only when switched
 * on, never when switched off.
 */
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;
using PeldaRel.UI.EvravelEditor;

namespace PeldaRel.UI
{
    public class ExportNaviToggle : UGUIElement
    {
        string label;
        System.Action<ExportNaviToggle> callback;
        ExportNaviToggleBlock toggle;
        bool defaultValue;

        public ExportNaviToggle(string label, System.Action<ExportNaviToggle> callback, bool defaultValue = false)
        {
            this.label = label;
            this.callback = callback;
            this.defaultValue = defaultValue;
        }

        /// <summary>
        /// Valid only after checkMe has created the block; before that, toggle is null.
        /// </summary>
        public int GetposX()
        {
            return (int)toggle.Rect.localPosition.x;
        }


        protected override IEnumerator checkMe()
        {

            yield return null;
            if (Element == null)
            {
                var p = UIMgr.Load<ExportNaviToggleBlock>(Parent.Rect);
                UGUILayoutOptions.MarkAsAutoLayoutElement(p.Rect);
                p.onValueChanged.AddListener(toggleValueChanged);
                p.SetArgs(label);
                p.SetToggleActive(defaultValue);
                toggle = p;
                Element = p;
            }
        }

        void toggleValueChanged(bool isOn)
        {
            if (isOn)
            {
                callback?.Invoke(this);
            }
        }
    }
}

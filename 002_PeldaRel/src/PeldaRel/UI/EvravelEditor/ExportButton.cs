/*
 * Wraps a pooled ExportButtonBlock prefab as a layout element and turns a press on it into a
 * callback. The block is created lazily on the first layout check and its label is set. Its
 * onChanged event is routed to toggleValueChanged, which calls the owner's callback with this
 * button only when the reported value is true.
 */
namespace PeldaRel.UI.EvravelEditor
{
    using System;
    using System.Collections;
    using QualaDex.Serializable;
    using UnityEngine;
    using UnityGUIFramework.Core;

    public class ExportButton : UGUIElement
    {
        private string label;
        private Action<ExportButton> callback;
        private UGUILayoutOption[] opts;
        public ExportButton(string label, Action<ExportButton> callback)
        {
            this.label = label;
            this.callback = callback;
        }
        public ExportButton(string name, Action<ExportButton> callback, params UGUILayoutOption[] opts)
        {
            this.label = name;
            this.callback = callback;
            this.opts = opts;
        }
        /// <summary>
        /// Waits one frame, then builds the block at most once, guarded by Element being null.
        /// </summary>
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                var block = UIMgr.Load<ExportButtonBlock>(Parent.Rect);
                Element = block;
                block.SetArgs(label);
                ColorProfile colors = AM3D.program.App.Setting.Get<ColorProfile>();
                block.onChanged.AddListener(this.toggleValueChanged);
                UGUILayoutOptions.MarkAsAutoLayoutElement(block.Rect);
            }
        }
        private void toggleValueChanged(bool isOn)
        {
            if (isOn)
            {
                callback?.Invoke(this);
            }
        }
    }
}

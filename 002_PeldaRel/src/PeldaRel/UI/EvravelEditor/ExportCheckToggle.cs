/*
 * Lazily builds an ExportCheckToggleBlock under the parent rect and passes its switch-on events to
 * a callback. The constructors only store the label, default state, limit and check delegate.
 * Nothing is created until checkMe runs in a layout pass. There the block is loaded once, wired,
 * configured and stored in both Element and toggle, so later passes skip creation. Callers receive
 * this wrapper, so they can read data and ToggleText to tell which option was chosen.
 */
using System;
using System.Collections;
using PeldaRel.UI.EvravelEditor.Export;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EvravelEditor
{
    public class ExportCheckToggle : UGUIElement
    {
        private string label;
        private Action<ExportCheckToggle> callback;
        private ExportCheckToggleBlock toggle;
        private bool defaultValue;
        /// <summary>
        /// Handed to the block's SetLimit. The overloads that take a CheckToggle copy it from
        /// checkToggle.type.
        /// </summary>
        public Limit limit = Limit.free;
        public int data;
        /// <summary>
        /// Passed through to the block, which calls it with limit on each press to decide whether
        /// the press may switch the option on.
        /// </summary>
        public Func<Limit, bool> CheckLevel;
        public ExportCheckToggle(string label, Action<ExportCheckToggle> callback, bool defaultValue = false)
        {
            this.label = label;
            this.callback = callback;
            this.defaultValue = defaultValue;
        }

        public ExportCheckToggle(CheckToggle checkToggle, Action<ExportCheckToggle> callback, bool defaultValue = false) 
        {
            this.label = checkToggle.label;
            this.callback = callback;
            this.defaultValue = defaultValue;
            this.limit = checkToggle.type;
        }

        public ExportCheckToggle(CheckToggle checkToggle, Action<ExportCheckToggle> callback, Func<Limit, bool> CheckLevel, bool defaultValue = false) 
        {
            this.label = checkToggle.label;
            this.callback = callback;
            this.defaultValue = defaultValue;
            this.limit = checkToggle.type;
            this.CheckLevel = CheckLevel;
        }

        public ExportCheckToggle(CheckToggle checkToggle, Action<ExportCheckToggle> callback, Func<Limit, bool> CheckLevel, int data, bool defaultValue = false) 
        {
            this.label = checkToggle.label;
            this.callback = callback;
            this.defaultValue = defaultValue;
            this.limit = checkToggle.type;
            this.CheckLevel = CheckLevel;
            this.data = data;
        }

        public string ToggleText => label;
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null) {
                var toggle = UIMgr.Load<ExportCheckToggleBlock>(Parent.Rect);
                UGUILayoutOptions.MarkAsAutoLayoutElement(toggle.Rect);
                // The listener is attached before SetToggleActive, so a true defaultValue already
                // calls callback during creation. A false default equals the block's initial
                // state, so no event is raised.
                toggle.onValueChanged.AddListener(toggleValueChanged);
                toggle.SetLabel(label);
                toggle.SetToggleActive(defaultValue);
                toggle.SetLimit(limit);
                toggle.CheckLevel = CheckLevel;
                this.Element = toggle;
                this.toggle = toggle;
            }
        }

        /// <summary>
        /// Only switching on is reported. Being switched off by the group when another option is
        /// picked does not call callback.
        /// </summary>
        private void toggleValueChanged(bool isOn) {
            if(isOn)
                callback?.Invoke(this);
        }

    }
}

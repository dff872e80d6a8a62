/*
 * Wraps an ExportCoverButtonBlock that shows the chosen cover picture, a duration and a label, and
 * reports clicks to a callback with this wrapper. The block is loaded by whichever runs first: the
 * first layout pass, drawTime or SetCover. Each of these checks view before loading, so only one
 * block is created.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EvravelEditor
{
    public class ExportCoverButton : UGUIElement
    {
        internal ExportCoverButtonBlock view;
        public string path;
        private string buttonText;
        private int time;
        private Action<ExportCoverButton> callback;
        public ExportCoverButton(string buttonText, Action<ExportCoverButton> callback, string path = "", int time = 0)
        {
            this.buttonText = buttonText;
            this.path = path;
            this.time = time;
            this.callback = callback;
        }

        protected override IEnumerator checkMe()
        {
            // Each layout pass runs this again, so SetArgs, drawTime and SetImage reapply and
            // the click listener is re-registered once.
            yield return new WaitForEndOfFrame();
            if(!view)
                view = UIMgr.Load<ExportCoverButtonBlock>(this.Parent.Rect);
            view.SetArgs(buttonText);
            view.drawTime(time);
            // An empty path, the default, fails the block's File.Exists check, so no picture is
            // loaded.
            view.SetImage(path);
            view.unityEvent.RemoveListener(toggleValueChanged);
            view.unityEvent.AddListener(toggleValueChanged);
        }

        private void toggleValueChanged() {
            callback?.Invoke(this);
        }

        public void drawTime(Time time)
        {
            if (!view)
                view = UIMgr.Load<ExportCoverButtonBlock>(this.Parent.Rect);
            view.drawTime(time);
        }

        /// <summary>
        /// Can run before the first layout pass. In that case the block is created here and checkMe
        /// later reuses it.
        /// </summary>
        public void SetCover(string path)
        {
            if (!view)
                view = UIMgr.Load<ExportCoverButtonBlock>(this.Parent.Rect);
            view.SetImage(path);
        }
    }
}

/*
 * Header layout that loads a HeadElement with a title label and a close action. Both are kept in
 * fields and handed to the element when checkMe creates it.
 */
namespace PeldaRel.UI.Subtitles
{
    using System;
    using System.Collections;
    using PeldaRel.UI.Setting.Subtitles;
    using UnityGUIFramework.Core;

    public class TitleCloseUI : UGUILayout
    {
        private string title;
        private HeadElement pnl;
        private Action OnClickClose;

        public TitleCloseUI(string title, Action onClose) : base("头部")
        {
            this.title = title;
            this.OnClickClose = onClose;
        }

        protected override IEnumerator checkMe()
        {
            if (Element == null)
            {
                pnl = UIMgr.Load<HeadElement>(Parent.Rect);
                Element = pnl;
                pnl.SetLabel(this.title);
                pnl.OnClose = OnClickClose;
            }
            yield return NOD();
        }

        public void SetTitle(string title)
        {
            // Only the stored value changes; a header that already exists keeps its label.
            this.title = title;
        }

        public void SetCloseFun(Action onClose)
        {
            OnClickClose = onClose;
            // Writes into pnl directly, so call this only after checkMe has created the header.
            pnl.OnClose = OnClickClose;
        }
    }
}

/*
 * Layout element that, on its first check, loads HomeUITitleFunction under the parent's rect and
 * marks it for auto layout. It then fills it with the constructor's text, icon name and callback
 * name, turning a null text or icon name into an empty string. The callback name is passed through
 * as given.
 */
using System.Collections;
using UnityGUIFramework.Core;
using PeldaRel.UI.UIAlias;

namespace PeldaRel.UI.Home
{
    class TitleFunction : UGUIElement
    {
        private HomeUITitleFunction titleFunction;
        private string text;
        private string iconName;
        private string callback;

        public TitleFunction(string text, string iconName, string callback)
        {
            this.text = text;
            this.iconName = iconName;
            this.callback = callback;
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                var titleFunction = UIMgr.Load<HomeUITitleFunction>(Parent.Rect);
                UGUILayoutOptions.MarkAsAutoLayoutElement(titleFunction.Rect);
                titleFunction?.UpdateView(text ?? "", iconName ?? "", callback);
                Element = this.titleFunction = titleFunction;
            }
        }
    }
}

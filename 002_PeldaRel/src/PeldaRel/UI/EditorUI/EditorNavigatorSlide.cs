/*
 * Builds the editor switcher slide. On the first check it loads an EditorNavigatorSlideUI, fills
 * it with the main editors from PeldaRelEditor.Editor and sets its anchored position to zero. It
 * then routes the slide's selections to Editor.ActiveEditor and waits for the end of the frame.
 */
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;
using static PeldaRelEditor;

namespace PeldaRel.UI.EditorUI
{
    internal class EditorNavigatorSlide : UGUILayout
    {
        private MovieDirectorEditorBase[] m_Editors;

        internal EditorNavigatorSlideUI m_Slide;
        protected override IEnumerator checkMe()
        {
            if (!Element)
            {
                var slide = UIMgr.Load<EditorNavigatorSlideUI>(Parent.Rect);
                m_Slide = slide;
                Element = slide;
                m_Editors = Editor?.GetMainEditors();
                slide.UpdateOptions(m_Editors);
                Element.Rect.anchoredPosition = Vector2.zero;

                slide.onActiveEditor.AddListener(SetActivedEditor);

                yield return new WaitForEndOfFrame();
            }

        }

        void SetActivedEditor(MovieDirectorEditorBase editor)
        {
            Editor.ActiveEditor(editor);
        }
    }
}

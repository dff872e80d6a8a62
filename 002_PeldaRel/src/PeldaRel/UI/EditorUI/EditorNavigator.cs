/*
 * Places the editor navigator. After one yield it loads an EditorNavigatorUI under the parent,
 * names it after this layout and keeps a reference to it. It then forwards each editor chosen
 * there to PeldaRelEditor.Editor.ActiveEditor.
 */
using System.Collections;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    internal class EditorNavigator : UGUILayout
    {
        internal EditorNavigatorUI editorNavigatorUI;
        public EditorNavigator(string name, params UGUILayoutOption[] options) : base(name, options)
        {
        }
        protected override IEnumerator checkMe()
        {
            yield return null;
            // Only the first check loads; later checks reuse the element.
            if (!Element)
            {
                var t = UIMgr.Load<EditorNavigatorUI>(Parent.Rect);
                editorNavigatorUI = t;
                t.name = name;
                Element = t;
                UpdateGUIOptions();
                t.OnActiveEditor.AddListener(ActiveEditor);
            }
        }
        private void ActiveEditor(MovieDirectorEditorBase editor)
        {
            PeldaRelEditor.Editor.ActiveEditor(editor);
        }
    }
}

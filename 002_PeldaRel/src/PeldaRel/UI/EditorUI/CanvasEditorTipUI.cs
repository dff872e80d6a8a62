/*
 * Provides a tip bar with an exit button. CanvasEditorTip loads CanvasEditorTipUI under its
 * parent's rect once, after one yield, and starts it hidden. Pressing exit makes the scene editor
 * the active editor again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using static PeldaRelEditor;

namespace PeldaRel.UI.EditorUI
{
    [Alias(prefabName = "EditorUI/TitleBar/CanvasEditorTip")]
    internal class CanvasEditorTipUI : UIElement
    {
        [SerializeField]
        private Button exit;

        protected override void Start()
        {
            exit.onClick.AddListener(OnExit);
        }

        private void OnExit()
        {
            MovieDirectorEditorBase sceneEditor = Editor.SceneEditor;
            Editor.ActiveEditor(sceneEditor);
        }
    }

    internal class CanvasEditorTip : UGUILayout
    {
        protected override IEnumerator checkMe()
        {
            yield return null;
            // Loads only when no element exists yet, so later checks keep the first instance.
            if (!Element)
            {
                var t = UIMgr.Load<CanvasEditorTipUI>(Parent.Rect);

                Element = t;

                SetVisible(false);
            }
        }
    }
}

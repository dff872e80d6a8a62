/*
 * Declares a top-down editor view that sets its display name and does nothing when run.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel;

public class EditorView_TopDown : editorbase
{
    public EditorView_TopDown()
    {
        EditorName = "EditorView TopDown";
    }

    public override void Run()
    {
    }
}

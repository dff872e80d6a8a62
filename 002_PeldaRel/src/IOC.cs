/*
 * Rich returns the editor's module of type T, or null when no editor exists or the module is not
 * registered.
 */
using UnityEngine;
using PeldaRel;
public class IOC
{
    public static T Rich<T>() where T : PeldaRel.Module.Core.EditorModule
    {
        var e = PeldaRelEditor.Editor;
        if (e == null)
            return null;
        T mod ;
        if (e.TryGetEditorModule<T>(out mod))
            return mod;
        return null;

    }
    }

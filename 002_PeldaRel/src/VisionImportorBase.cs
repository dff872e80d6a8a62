

/*
 * Shared base for importers. Subclasses implement ImportFile, which hands the loaded GameObject to
 * the callback, and report IsWorking. Only subclasses can set progress, message, error and done
 * state. Abort does nothing unless overridden.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public abstract class VisionImportorBase : IVisionImportor
{
    public abstract bool IsWorking { get; }

    public abstract void ImportFile(string filename, System.Action<GameObject> callback, string title = "", string filetype = "fbx", bool useDefloader = false);

    public virtual float Progress { get; protected set; }

    public virtual string Message { get; protected set; }

    public virtual bool Error { get; protected set; }

    public virtual bool IsDone { get; protected set; }

    public virtual void Abort()
    {
    }
}

/*
 * Wraps the ICanvasLayer component on the same GameObject and ties it into the editor's selection,
 * lock, destroy/restore and save flow. Start sets up a cast collider for every Collider found
 * under the object, each pointed back to this behaviour. Start also hooks selection so the canvas
 * quick-options toolbar is drawn. m_Init creates the layer's profile file when it has none and
 * flushes it at once. Destroy and restore mark the layer and remove or re-add that profile in the
 * editor cache root, while the playback hooks Prepare, QuitPlay and Seek do nothing.
 */
using System.Collections.Generic;
using ExAsset;
using UnityEngine;
using PeldaRel;

public class CanvasLayerBehaviour : SceneObjectBehaviour
{
    [HideInInspector]
    protected SceneObjectBehaviourCastCollider[] CastsCollider;

    ICanvasLayer m_source;
    HieProperty_ObjectTitle objName;
    /// <summary>
    /// Resolved with GetComponent on first access and cached; while no component is found it stays
    /// null and the lookup is retried on every access.
    /// </summary>
    public ICanvasLayer Source
    {
        get
        {
            if (m_source == null)
            {
                m_source = GetComponent<ICanvasLayer>();
            }
            return m_source;
        }
    }

    /// <summary>
    /// Null whenever Source is null, so callers that dereference it need a layer that already owns
    /// a file.
    /// </summary>
    CanvasLayerProfile file => Source?.File;

    protected override void Start()
    {
        base.Start();
        CheckColliderCast();
        this.Selected.AddListener(OnSelectCanvas);
    }

    /// <summary>
    /// Array length equals the number of colliders found, so zero colliders leaves an empty array.
    /// Each cast is obtained through EvravelHelper.RawComponent on its collider, then initialised,
    /// given that collider and parented to this behaviour, in that order.
    /// </summary>
    private void CheckColliderCast()
    {
        var colliders = GetComponentsInChildren<Collider>();
        var n = colliders.Length;
        CastsCollider = new SceneObjectBehaviourCastCollider[n];
        for (int i = 0; i < n; i++)
        {
            var cast = CastsCollider[i] = EvravelHelper.RawComponent<SceneObjectBehaviourCastCollider>(colliders[i]);
            cast.Init();
            cast.SetCollider(colliders[i]);
            cast.SetParent(this);
        }
    }

    /// <summary>
    /// Drives the same toolbar refresh that the Selected listener registered in Start triggers.
    /// </summary>
    public override void OnSelected()
    {
        base.OnSelected();
        OnSelectCanvas(this);
    }

    private void OnSelectCanvas(ExposeToEditor arg0)
    {
        PeldaRel.UIMgr.EditorPage.FloatingToolBar.Draw(PeldaRelEditor.Editor.CanvasModule.ShowQuickOptions(this));
    }

    protected override void onLockedStateChanged()
    {
        // Mirrors the lock flag onto the layer's timeline; unlike the destroy and restore handlers
        // this needs Source to be present.
        Source.GetTimeline().IsLocked = Locked;
    }

    public override void Prepare()
    {
    }
    public override void QuitPlay()
    {
    }
    public override void Seek(float time)
    {
    }

    /// <summary>
    /// Marks the layer first, then drops its profile from the cache root; onMarkAsRestore reverses
    /// both steps.
    /// </summary>
    protected override void onMarkAsDetroyed()
    {
        Source?.MarkAsDestroy();
        PeldaRelEditor.Editor.cache.Root.Remove(this.file);
    }

    protected override void onMarkAsRestore()
    {
        Source?.MarkAsRestore();
        PeldaRelEditor.Editor.cache.Root.Add(this.file);
    }

    /// <summary>
    /// Only a layer with no file gets one; the immediate OnSaveFlush writes it so the new file
    /// exists on disk right away.
    /// </summary>
    protected override void m_Init()
    {
        if (Source != null)
        {
            if (file == null)
            {
                Source.CreateFile();
                OnSaveFlush();
            }
        }
    }

    /// <summary>
    /// file must be non-null here or the call throws; CanvasLayerProfile.Flush itself writes only
    /// when the layer changed since the last flush.
    /// </summary>
    public override void OnSaveFlush()
    {
        base.OnSaveFlush();
        file.Flush();
    }

    internal override Vision.MovieDirector.VisionFile GetConfigFile()
    {
        return file;
    }

    /// <summary>
    /// Virtual; this base version only logs a message at error level.
    /// </summary>
    internal virtual void OnBeginEdit()
    {
        EvravelDebug.LogError("开启编辑器");
    }

    internal virtual void OnEndEdit()
    {
    }
}

/*
 * Abstract base for 3D object resources: subclasses start resolving through BeginResolve and
 * report progress, name and completion. isReady holds once Gameobject returns a live object.
 */
using System;
using UnityEngine;

public abstract class ResourceContentObject3D : ResourceContentObject
{
    public abstract void BeginResolve();
    public bool isReady { get => Gameobject; }

    public bool Resolved { get; protected set; }
    public float ResolveProgress { get; protected set; }
    public string ResolveName { get; protected set; }
    public virtual GameObject Gameobject
    {
        // The base returns null, so isReady stays false unless a subclass overrides this.
        get => null;
    }

    public virtual void UpdateDetailAsync(Action<string, Texture> callback)
    {
    }

}

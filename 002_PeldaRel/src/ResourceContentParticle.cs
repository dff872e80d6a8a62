/*
 * Abstract base for particle content that supplies a display name, source and prefab.
 */
using UnityEngine;

public abstract class ResourceContentParticle
{
    public abstract string DisplayName { get; }
    public abstract string Source { get; }

    public virtual GameObject GetPrefab()
    {
        return new GameObject("Empty particle object");
    }
}

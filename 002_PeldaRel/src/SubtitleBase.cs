using UnityEngine;

/// <summary>
/// Base of the subtitle components.
/// </summary>
public abstract class SubtitleBase : MonoBehaviour
{
    protected virtual void Start()
    {
    }
}

using UnityEngine;

/// <summary>
/// A behaviour of which one instance is reachable as Instance: the last one awoken, until it is
/// destroyed. Instance is null while none exists.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }
}

using UnityEngine;

public static class RawComponentExtension
{
    /// <summary>
    /// The object's component of type T, added when it has none.
    /// </summary>
    public static T RawComponent<T>(this GameObject gameObject) where T : Component
    {
        var c = gameObject.GetComponent<T>();
        return c != null ? c : gameObject.AddComponent<T>();
    }

    public static T RawComponent<T>(this Component component) where T : Component
    {
        return component.gameObject.RawComponent<T>();
    }
}

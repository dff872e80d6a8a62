using Evravel.AnimizRest;
using UnityEngine;

/// <summary>
/// Small helpers shared by the editor's components and its asset requests.
/// </summary>
public static class EvravelHelper
{
    /// <summary>
    /// The component T of the object, added when it has none.
    /// </summary>
    public static T RawComponent<T>(GameObject gameObject) where T : Component
    {
        var component = gameObject.GetComponent<T>();
        if (component == null)
        {
            component = gameObject.AddComponent<T>();
        }
        return component;
    }

    public static T RawComponent<T>(Component component) where T : Component
    {
        return RawComponent<T>(component.gameObject);
    }

    /// <summary>
    /// True when the asset service answered with code "ok" (any letter case).
    /// </summary>
    public static bool isOk(this AnimizQueryResponse response)
    {
        return response != null && string.Equals(response.code?.ToLower(), "ok");
    }
}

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
    /// True when the response holds a result and no error message: a failed request or parse
    /// (EvravelNetworkUtil.LoadAssets) or the service's refusal sets msg, and the merged answer of
    /// a search (ResourcePanelBehaviour) has a result and an empty msg but no code.
    /// </summary>
    public static bool isOk(this AnimizQueryResponse response)
    {
        return response?.data != null && string.IsNullOrEmpty(response.msg);
    }
}

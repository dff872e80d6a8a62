using UnityEngine;

namespace CalraRio.Unity.UI
{
    /// <summary>
    /// Base of the UI components; subclasses set themselves up in Awake.
    /// </summary>
    public class UIComponent : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }
    }
}

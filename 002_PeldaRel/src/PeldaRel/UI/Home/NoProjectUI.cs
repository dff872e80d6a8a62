/*
 * Binds the HomeUi/NoProject prefab to an element with no behaviour of its own.
 */
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Home
{
    [Alias(prefabName = "HomeUi/NoProject")]
    class NoProjectUI : UIElement { }
}

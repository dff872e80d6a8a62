using System.Collections.Generic;

namespace PeldaRel
{
    /// <summary>
    /// Told the whole new selection each time the editor selection changes.
    /// </summary>
    public delegate void SelectionChangedEvent(List<ISelectableObject> objects);
}

using PeldaRel.UI;
using UnityEngine;

namespace PeldaRel
{
    /// <summary>
    /// Gives the floating buttons shown next to a selected object, where to show them and whether
    /// they must be drawn again.
    /// </summary>
    public interface IFloatingButtonDataProvider
    {
        bool IsStateChanged { get; set; }

        bool IsFocused { get; }

        Vector2 ScreenPosition { get; set; }

        FloatingButtonData[] GetItems();

        void UpdateButtonState();
    }
}

using UnityEngine;

namespace PeldaRel
{
    /// <summary>
    /// The keyboard and mouse state that the view tools read.
    /// </summary>
    public interface IViewControllerInput
    {
        bool Alt { get; }

        Vector2 MousePositionv2 { get; }

        Vector2 MouseSpeed { get; }

        bool Get(int mouse);

        bool GetDown(KeyCode keycode);

        bool GetDown(int mouse);

        float GetMouseWheel();
    }
}

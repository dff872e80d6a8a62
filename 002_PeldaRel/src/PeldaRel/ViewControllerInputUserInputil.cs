/*
 * Adapter that routes the IViewControllerInput members to the static UserInputUtility, so view
 * tools read mouse, keyboard and wheel input through ViewController.Input.
 */
using UnityEngine;

namespace PeldaRel
{
    public class ViewControllerInputUserInputil : IViewControllerInput
    {
        public bool Alt { get { return UserInputUtility.Alt; } }
        public Vector2 MousePositionv2 { get { return UserInputUtility.MousePositionv2; } }
        public Vector2 MouseSpeed { get { return UserInputUtility.MouseSpeed; } }

        public bool Get(int mouse)
        {
            return UserInputUtility.Get(mouse);
        }

        public bool GetDown(KeyCode keycode)
        {
            return UserInputUtility.GetDown(keycode);
        }

        public bool GetDown(int mouse)
        {
            return UserInputUtility.GetDown(mouse);
        }

        public float GetMouseWheel()
        {
            return UserInputUtility.GetMouseWheel();
        }
    }
}

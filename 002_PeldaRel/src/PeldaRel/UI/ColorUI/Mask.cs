/*
 * Interactable that raises onClick each time its graphic state changes to Pressed. PopBasePanel
 * hooks it to its close handler.
 */
using UnityEngine;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.ColorUI
{
    public class Mask : Interactable
    {
        public System.Action onClick;
        protected override void Start()
        {
            base.Start();
            onGraphicStateChanged.AddListener(DrawState);
        }

        private void DrawState(GraphicState state)
        {
            if (state == GraphicState.Pressed)
            {
                onClick?.Invoke();
            }
        }

    }
}

/*
 * Colored square that paints its Image with the color stored by SetColor and, on pointer down,
 * hands that color to whoever set onClick.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.Setting
{
    public class SettingColorIcon : Interactable
    {
        [SerializeField]
        protected Image icon;
        [SerializeField]
        public Color color;

        public System.Action<Color> onClick;
        protected override void onPointerDown()
        {
            onClick?.Invoke(color);
        }
        public void SetColor(Color color)
        {
            this.color = color;
            icon.color = color;
        }
    }
}

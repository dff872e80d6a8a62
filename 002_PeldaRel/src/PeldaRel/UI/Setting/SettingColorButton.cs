/*
 * Shows one color swatch inside a bordered button and reports the swatch color when it is clicked.
 * The border color follows the pointer state from the base class through DrawState. Clicks come
 * from the child SettingColorIcon, whose onClick is rewired in Start to OnIconClick. SetColor
 * keeps the stored color and the icon in step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/SettingColorButton")]
    public class SettingColorButton : Interactable
    {
        [SerializeField]
        Color color;

        [SerializeField]
        Image border;
        [SerializeField]
        Color borderNoneColor;
        [SerializeField]
        Color borderHoverColor;
        [SerializeField]
        Color borderSelectColor;


        [SerializeField]
        SettingColorIcon icon;

        public System.Action<Color> onClick;
        protected override void Start()
        {
            // The press case in DrawState only paints the border; onClick is raised solely through
            // the icon.
            onGraphicStateChanged.AddListener(DrawState);
            icon.SetColor(color);
            icon.onClick = OnIconClick;
        }
        private void DrawState(GraphicState state)
        {
            switch (state)
            {
                case GraphicState.none:
                    border.color = borderNoneColor;
                    break;
                case GraphicState.hover:
                    border.color = borderHoverColor;
                    break;
                case GraphicState.press:
                    border.color = borderSelectColor;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The border takes the select color here too, but the next none state in DrawState resets
        /// it, so the selected look does not persist.
        /// </summary>
        private void OnIconClick(Color color)
        {
            border.color = borderSelectColor;
            onClick?.Invoke(color);
        }
        public void SetColor(Color color)
        {
            this.color = color;
            icon.SetColor(color);
        }
    }
}

/*
 * Clickable icon button made of a background image and an icon image. The onPointerDown override
 * raises onClick. Start subscribes DrawState to graphic-state changes, so the background switches
 * between the normal and hover colours stored by SetBgColor. Setting IsActivate to false dims both
 * images to 0.4 alpha and stops the hover recolouring. onClick is raised whatever IsActivate
 * holds.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using PeldaRel;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.TTS
{
    /// <summary>
    /// 带图标按钮
    /// </summary>
    [Alias(prefabName = "EditorUI/TTSUI/IconButton")]
    public class IconButtonBlock : Interactable
    {
        /// <summary>
        /// Starts true, so hover recolouring works before IsActivate is ever set.
        /// </summary>
        protected bool isActivate = true;

        [SerializeField] protected Image background;
        [SerializeField] protected Image icon;
        [SerializeField] protected RectTransform rect;

        public UnityEvent onClick = new UnityEvent();

        /// <summary>
        /// Both colours start white, so until SetBgColor runs, any hover or leave turns the
        /// background white.
        /// </summary>
        private UnityEngine.Color overBgColor = UnityEngine.Color.white;
        private UnityEngine.Color noneBgColor = UnityEngine.Color.white;

        protected override void Start()
        {
            onGraphicStateChanged.AddListener(DrawState);
        }

        /// <summary>
        /// Only None and Hovered change the background; any other state leaves the current colour.
        /// </summary>
        private void DrawState(GraphicState state)
        {
            if (isActivate)
            {
                switch (state)
                {
                    case GraphicState.None:
                        background.color = noneBgColor;
                        break;
                    case GraphicState.Hovered:
                        background.color = overBgColor;
                        break;
                }
            }                  
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            Debug.Log("按下");
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
        }

        protected override void onPointerDown()
        {
            onClick.Invoke();
        }

        internal void SetBgColor(Color color)
        {
            noneBgColor = color;
            overBgColor = color;
            background.color = color;
        }

        /// <summary>
        /// The normal colour is applied at once; the hover colour appears only on the next Hovered
        /// state.
        /// </summary>
        internal void SetBgColor(Color noneColor, Color overColor)
        {
            noneBgColor = noneColor;
            overBgColor = overColor;
            background.color = noneColor;
        }
        internal void SetFgColor(Color color)
        {
            icon.color = color;
        }

        internal void SetSprite(Sprite sprite)
        {
            icon.sprite = sprite;
        }
        /// <summary>
        /// Loading by resource name also resizes the button rect to the sprite's texture rectangle,
        /// so a 24x24 sprite gives a 24x24 rect; the Sprite overload keeps the current size.
        /// </summary>
        internal void SetSprite(string sprite)
        {
            icon.sprite = ResMgr.Load<Sprite>(sprite);
            rect.sizeDelta = new Vector2(icon.sprite.textureRect.width, icon.sprite.textureRect.height);
        }

        public UnityEvent onDown = new UnityEvent();
        public UnityEvent onUp = new UnityEvent();

        /// <summary>
        /// Keeps each colour's RGB and replaces only its alpha; subclasses override this to fade
        /// extra graphics.
        /// </summary>
        protected virtual void SetAlpha(float value)
        {
            background.color = new Color(background.color.r, background.color.g, background.color.b, value);
            icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, value);
        }

        public bool IsActivate
        {
            get => isActivate; set
            {
                isActivate = value;
                if (isActivate)
                {
                    SetAlpha(1);
                }
                else
                {
                    SetAlpha(0.4f);
                }
            }
        }

    }
}

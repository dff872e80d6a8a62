/*
 * One selectable row of a dropdown list. A press sets IsSelected, which reports to the owning
 * DropdownLister so the other rows are deselected, and shows SelectedGraphic. The lister fills,
 * sizes and places rows through SetOption, SetSize and SetPosition. State changes tint
 * mainGraphic.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI
{
    public class DropDownLi : Interactable
    {
        [SerializeField]
        public ButtonColorBlock Colors = ButtonColorBlock.Dark;
        [SerializeField]
        public Graphic SelectedGraphic;
        [SerializeField]
        public DropdownLister Lister;
        [SerializeField]
        public MaskableGraphic mainGraphic;

        public object Option;

        bool m_isSelected;

        public bool IsSelected
        {
            get
            {
                return m_isSelected;
            }
            set
            {
                m_isSelected = value;
                // UpdateValue with true makes this row Actived and sets each other selected row to
                // false. Those calls come back here with false and return at once, so they do not
                // loop. SelectedGraphic must be assigned, as it is used without a check.
                Lister?.UpdateValue(this, value);
                SelectedGraphic.gameObject.SetActive(value);
            }
        }
        protected override void Start()
        {
            onGraphicStateChanged.AddListener(graphicStateChanged);
        }

        private void graphicStateChanged(GraphicState state)
        {
            if (mainGraphic == null)
            {
                mainGraphic = gameObject.GetComponent<MaskableGraphic>();
            }
            if (!mainGraphic)
            {
                return;
            }

            // The base color is reset to white because CrossFadeColor tints the CanvasRenderer,
            // whose color multiplies the graphic's own color. The target tint then shows
            // unaltered.
            mainGraphic.color = Color.white;
            Color color = this.Colors.Normal;

            switch (state)
            {
                case GraphicState.Hovered:
                case GraphicState.HoverPressed:
                case GraphicState.Pressed:
                case GraphicState.Disabled:
                    color = Colors.Hovered;
                    break;
                default:
                    color = Colors.Normal;
                    break;
            }

            mainGraphic.CrossFadeColor(color, 0.1f, true, true);
        }
        protected override void OnEnable()
        {
            graphicStateChanged(GraphicState.Normal);
        }

        protected override void onPointerDown()
        {
            IsSelected = true;
        }

        public virtual void SetOption<T>(T value) where T : DropdownOption
        {
            Option = value;
            name = value.OptionName;
            graphicStateChanged(GraphicState.Normal);
        }

        public virtual void SetSize(Vector2 size)
        {
            // With point anchors, sizeDelta equals the size. With stretched anchors, sizeDelta
            // would be an offset from the parent, so the anchor-aware helper is used instead.
            if (Rect.anchorMin == Rect.anchorMax)
            {
                Rect.sizeDelta = size;
                return;
            }
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }

        public virtual void SetPosition(Vector2 caret)
        {
            // Anchors and pivot move to the top-left corner (0,1). The caret measures y downward,
            // so caret (0,35) becomes anchoredPosition (0,-35).
            Rect.anchorMin = Rect.anchorMax = Rect.pivot = Vector2.up;
            Rect.anchoredPosition = new Vector2(caret.x, -caret.y);
        }
    }
}

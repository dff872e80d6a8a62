using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.EditorUI
{
    /// <summary>
    /// A pooled button of the floating tool bar: the icon and text of a FloatingButtonData; a click
    /// on it runs the data's callback when the data is available, so a tool it starts does not take
    /// the button's own press.
    /// </summary>
    internal class FloatingButtonUI : Interactable, IObjectPoolObject, IPointerClickHandler
    {
        /// <summary>
        /// The view that lays out the buttons and the bar that holds it; set by them when they
        /// start.
        /// </summary>
        internal static FloatingButtonsViewUI viewUI;
        internal static FloatingToolBarUI toolBarUI;

        [SerializeField]
        private Image icon;
        [SerializeField]
        private Text text;

        private FloatingButtonData data;

        public void OnInstantiate() { }

        public void Prepare()
        {
            gameObject.SetActive(true);
        }

        public void Recycle()
        {
            data = null;
            gameObject.SetActive(false);
        }

        internal void Initialize(Vector2 position, FloatingButtonData data)
        {
            this.data = data;
            Rect.anchoredPosition = position;
            text.text = data.text;
            icon.sprite = ResMgr.Load<Sprite>(data.icon);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (data != null && data.isAvailable)
            {
                data.callback?.Invoke();
            }
        }
    }
}

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PeldaRel.UI.Home
{
    /// <summary>
    /// A project button of the home page (new, continue, open): a title, a description and an
    /// icon that changes while the pointer is over it. A click invokes the application event
    /// named by LoadAsset.
    /// </summary>
    public class HomepageProjectButton : UnityGUIFramework.Core.UIElement, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        Text function;

        [SerializeField]
        Text description;

        [SerializeField]
        Image icon;

        [SerializeField]
        Button button;

        Sprite normalIcon;
        Sprite hoveredIcon;
        string methodName;

        protected override void Start()
        {
            button.onClick.AddListener(() => AM3D.program.App.Invoke(methodName));
        }

        /// <summary>
        /// Takes the parent's height, keeping its own width.
        /// </summary>
        internal void SelfAdaption(RectTransform parent)
        {
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, parent.rect.height);
        }

        internal void LoadAsset(string function, string description, string iconName1, string iconName2, string methodName)
        {
            this.function.text = function;
            this.description.text = description;
            normalIcon = ResMgr.Load<Sprite>(iconName1);
            hoveredIcon = ResMgr.Load<Sprite>(iconName2);
            icon.sprite = normalIcon;
            this.methodName = methodName;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            icon.sprite = hoveredIcon;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            icon.sprite = normalIcon;
        }
    }
}

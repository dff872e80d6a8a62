using UnityEngine.UI;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.Common
{
    /// <summary>
    /// Body of a uButton: a background whose colour follows the button state, and inner graphics
    /// (icon, label) that follow it in the foreground colours.
    /// </summary>
    internal class uButtonUI : ButtonUI
    {
        public void Init()
        {
            mainGraphic = gameObject.AddComponent<UnityEngine.UI.Image>();
            var body = gameObject.AddComponent<StateColorAnimate>();
            body.Transition = ButtonColorBlock.Default;
            body.asignButton(this);
        }

        public void AddInnerGraphic(Graphic graphic)
        {
            graphic.raycastTarget = false;
            var animate = graphic.gameObject.AddComponent<StateColorAnimate>();
            animate.Transition = ButtonColorBlock.foregroundColor;
            animate.asignButton(this);
        }
    }
}

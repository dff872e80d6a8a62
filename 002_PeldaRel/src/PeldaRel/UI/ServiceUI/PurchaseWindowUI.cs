/*
 * Keeps the purchase panel drawn above its siblings while enabled and moves it back to sibling
 * index 1 when disabled.
 */
namespace PeldaRel.UI.ServiceUI
{
    using UnityGUIFramework.Core;

    /// <summary>
    /// 购买与账号升级账户面板
    /// </summary>
    public class PurchaseWindowUI : UIElement
    {
        protected override void OnEnable()
        {
            this.transform.SetAsLastSibling();
        }

        protected override void OnDisable()
        {
            this.transform.SetSiblingIndex(1);
        }
    }

}

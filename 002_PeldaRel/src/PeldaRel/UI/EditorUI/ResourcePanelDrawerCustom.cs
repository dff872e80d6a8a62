/*
 * Base for per-type drawers. It takes the generic drawer's layout options and hides itself once
 * its UI is created, and ActiveResource shows it again.
 */
using System.Collections;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    public abstract class ResourcePanelDrawerCustom : UGUILayout
    {
        public ResourcePanelDrawerCustom(string name) 
            : base(name, ResourcePanelDrawer.getCustomOptions())
        {

        }

        protected override IEnumerator AfterCreateUI()
        {
            yield return base.AfterCreateUI();
            SetVisible(false);
        }

        public virtual void ActiveResource(mResources res)
        {
            SetVisible(true);
        }
    }

}

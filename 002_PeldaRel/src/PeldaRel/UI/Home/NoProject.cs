/*
 * Layout node that, one frame into its check, loads the NoProjectUI prefab under the parent's rect
 * and applies its layout options; the Element test makes later checks skip the load.
 */
using System.Collections;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Home
{
    class NoProject : UGUILayout
    {
        public NoProject(string name, params UGUILayoutOption[] options) : base(name, options)
        {
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = UIMgr.Load<NoProjectUI>(Parent.Rect);
                UpdateGUIOptions();
            }
        }
    }
}

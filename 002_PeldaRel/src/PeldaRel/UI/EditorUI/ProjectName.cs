/*
 * One frame after checking starts, loads a ProjectNameUI under the parent once, keeping it as
 * Element and ProjectNameUI.
 */
using System.Collections;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    class ProjectName : UGUILayout
    {
        internal ProjectNameUI ProjectNameUI;
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = ProjectNameUI = UIMgr.Load<ProjectNameUI>(Parent.Rect);
            }
        }
    }
}

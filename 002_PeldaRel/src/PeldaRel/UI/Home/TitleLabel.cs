/*
 * Layout element whose check only waits one frame and loads no UI.
 */
using UnityGUIFramework.Core;
using System.Collections;

namespace PeldaRel.UI.Home
{
    public class TitleLabel : UGUIElement
    {
        protected override IEnumerator checkMe()
        {
            yield return null;
        }
    }
}

/*
 * Creates the user-profile block in the parent layout on the first UI check and keeps it in a
 * static field. After the UI pass, it asks AccountCenter to check the user state.
 */
using System.Collections;
using UnityGUIFramework.Core;
using PeldaRel.Common;
using PeldaRel.UI.UIAlias;

namespace PeldaRel.UI
{
    class HomeNavUserProfile : UGUIElement
    {
        internal static HomeNavUserProfileBlock profileBlock;
        internal static bool isDestroy = false;

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                // The block is stored both as Element and in the static profileBlock, and
                // isDestroy is reset to false each time a new block is created.
                Element = profileBlock = UIMgr.Load<HomeNavUserProfileBlock>(Parent.Rect);
                UGUILayoutOptions.MarkAsAutoLayoutElement(profileBlock.Rect);

                isDestroy = false;
            }
        }

        protected override IEnumerator AfterCheckUI()
        {
            yield return null;
            AccountCenter.CheckUserState();
        }
    }
}

/*
 * Layout element that loads the UserProfileUI prefab once under its parent, a frame after the
 * first check, then marks it for auto layout and applies its options; userProfile simply points
 * back to the instance itself.
 */
using System.Collections;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using static UnityEngine.UI.GridLayoutGroup;

namespace PeldaRel.UI.Common
{
    public class UserProfile : UGUILayout
    {
        public UserProfile userProfile;
        public UserProfileUI UserProfileUI;
        public UserProfile(string name, params UGUILayoutOption[] options) : base(name, options)
        {
            userProfile = this;
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                UserProfileUI = UIMgr.Load<UserProfileUI>(Parent.Rect);

                Element = UserProfileUI;
                UGUILayoutOptions.MarkAsAutoLayoutElement(Element);
                UpdateGUIOptions();
            }
        }
    }
}

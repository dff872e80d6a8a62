/*
 * Layout for the 230 by 279 user profile popup anchored top-left. The first layout check loads
 * UserProfilePanelCom, applies the options and initializes it once, since Initialize adds button
 * listeners. Open and Close just toggle visibility.
 */
namespace PeldaRel.UI.ServiceUI
{
    using System.Collections;
    using UnityGUIFramework.Core;
    /// <summary>
    /// 主页右上角用户头像
    /// </summary>
    public class UserProfilePanel : UGUILayout
    {
        private UserProfilePanelCom userProfilePanelCom;
        public UserProfilePanel(string name)
        {
            this.name = name;
            AddCustomOptions(UGUILayoutOptions.Size(230, 279, anchor: UnityGUIFramework.Core.UGUILayoutOption.Align.TopLeft));
        }
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                // Guarded by Element being null, so a reopened panel keeps its first
                // initialization.
                Element = userProfilePanelCom = UIMgr.Load<UserProfilePanelCom>(Parent.Rect);
                this.UpdateGUIOptions();
                userProfilePanelCom.Initialize();
            }
        }
        internal void Open()
        {
            SetVisible(true);
        }
        internal void Close()
        {
            SetVisible(false);
        }
    }
}

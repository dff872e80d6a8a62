/*
 * Popup shown under the user's avatar with the user's name, plan, remaining days and account
 * actions. Initialize fills the labels, starts loading the avatar and wires the buttons. Update
 * then closes the popup on any press outside it and repositions it every frame under whichever
 * avatar is available, the home page one first, otherwise the editor title bar one. Each action
 * button hides the panel object and asks GlobalCanvas to open the matching window, while log out
 * calls GlobalCanvas directly.
 */
namespace PeldaRel.UI.ServiceUI
{
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityGUIFramework.Core;
    using UnityGUIFramework.Essential;
    using Image = UnityEngine.UI.Image;
    using Button = UnityEngine.UI.Button;
    [Alias(prefabName = "HomeUi/UserProfilePanel")]
    public class UserProfilePanelCom : Interactable
    {
#pragma warning disable 0649
        [SerializeField] private GameObject userProfilePanel;
        //升级账户
        [SerializeField] private Button upgradeAccountButton;
        //个人中心
        [SerializeField] private Button personalCenterButton;
        //访问官网
        [SerializeField] private Button officialWebsiteButton;
        [SerializeField] private Button logOutButton;            //退出登录
        //更新操作提示图片
        [SerializeField] private Image tip;
        [SerializeField] private RawImage headImage;
        [SerializeField] private Text nickName;
        [SerializeField] private Text vipMessage;
#pragma warning restore 0649
        protected override void OnEnable()
        {
            this.transform.SetAsLastSibling();
        }
        internal void Initialize()
        {
            nickName.text = Loginwindow.SigninedUser.userName;
            vipMessage.text = Loginwindow.SigninedUser.Plan + " | " + DateTimeToDays(Loginwindow.SigninedUser.ExpirationDate);
            StartCoroutine(SetHeadImage());
            // An AdditionalInformation value of 1 turns on the update tip image; otherwise the tip
            // keeps its prefab state.
            if (Loginwindow.SigninedUser.AdditionalInformation == 1)
            {
                tip.gameObject.SetActive(true);
            }
            // Listeners are added, not replaced, so Initialize must run only once per instance.
            upgradeAccountButton.onClick.AddListener(UpgradeAccount);
            personalCenterButton.onClick.AddListener(OpenPeronalCenter);
            officialWebsiteButton.onClick.AddListener(OpenOfficialWebsite);
            logOutButton.onClick.AddListener(LogOut);
        }

        private void Update()
        {
            if (UserInputUtility.GetDown(0) || UserInputUtility.GetDown(1))
            {
                // A press while the pointer is over this panel leaves it open, so its own buttons
                // can still be clicked.
                if (!GraphicState.HasFlag(GraphicState.Hovered))
                {
                    GlobalCanvas.Singleton.UserProfilePanel.Close();
                }
            }
            UpdatePanelPos();
        }

        private void UpdatePanelPos()
        {
            if (HomePageUI.IsCheckUIComplete)
            {
                RectTransform headImageRect = HomePageUI.UserProfile.Rect;
                Vector3 pos = headImageRect.position;
                float width = headImageRect.rect.width;
                // Moves the panel left by half the avatar's width and down 20. An avatar at x 1000
                // with width 40 puts the panel at x 980.
                pos = new Vector3(pos.x - width / 2f, pos.y - 20, pos.z);
                this.Rect.position = pos;
            }
            else
            {
                // When neither view is ready, the position stays unchanged this frame.
                if (PeldaRelEditor.isEditorReady)
                {
                    RectTransform headImageRect = PeldaRelEditor.Editor.TitleUI.UserProfile.Rect;
                    Vector3 pos = headImageRect.position;
                    float width = headImageRect.rect.width;
                    pos = new Vector3(pos.x - width / 2f, pos.y - 20, pos.z);
                    this.Rect.position = pos;
                }
            }
        }

        private string DateTimeToDays(DateTime datetime)
        {
            // A value equal to the parsed minimum date, which is also the default DateTime, marks
            // no expiry and shows permanent use.
            DateTime time = DateTime.Parse("0001/1/1 0:00:00");
            if (datetime == time)
            {
                return "永久使用";
            }
            // TimeSpan.Days truncates toward zero, so 2.9 days left shows 2, and an expired plan
            // shows a negative count.
            return ((datetime - DateTime.Now).Days).ToString() + "日后到期";
        }
        private IEnumerator SetHeadImage()
        {
            yield return null;
            // Polls each frame until the account center has a head image, then applies it with a
            // rounded material.
            while (!PeldaRel.Common.AccountCenter.HeadImage)
            {
                yield return new WaitForEndOfFrame();
            }
            headImage.texture = PeldaRel.Common.AccountCenter.HeadImage;
            headImage.material = ResMgr.CreateRoundedUIMaterial(11, 22, 22);
        }

        private void UpgradeAccount()
        {
            userProfilePanel.SetActive(false);
            GlobalCanvas.Singleton.OpenPurchaseWindow();
        }
        private void OpenPeronalCenter()
        {
            userProfilePanel.SetActive(false);
            GlobalCanvas.Singleton.OpenPersonalCenter();
        }
        private void OpenOfficialWebsite()
        {
            userProfilePanel.SetActive(false);
            Application.OpenURL("https://www.vendor.example/animationmaster3d");
        }
        private void LogOut()
        {
            GlobalCanvas.Singleton.LogOut();
        }
        protected override void OnDisable()
        {
            this.transform.SetSiblingIndex(1);
        }
    }
}

/*
 * Drives the home screen's user profile block from AccountCenter state. Start applies a text
 * preset, creates a fallback login button if none was assigned, and hooks the buttons to
 * GlobalCanvas actions. FixedUpdate polls AccountCenter.StatusCode, and whenever it differs from
 * the last value seen, it switches the block to its logged-in or logged-out look and loads the
 * head image. SetUserProfileState does the showing and hiding, and it stops updating once
 * HomeNavUserProfile.isDestroy has been set, which OnDestroy does.
 */
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel.Common;
using PeldaRel.UI.UIAlias;

namespace PeldaRel.UI.UIAlias
{
    [Alias(prefabName = "HomeUI/UserProfileBlock")]
    public class HomeNavUserProfileBlock : UIElement
    {
        [SerializeField]
        private Button loginRegister;

        [SerializeField]
        private Button userNameBtn;

        [SerializeField]
        private Button dropdown;

        [SerializeField]
        private Button activeMembership;

        [SerializeField]
        private Image defaultHeader;

        [SerializeField]
        private Image vipIcon;

        [SerializeField]
        private RawImage header;

        [SerializeField]
        private Text userNameText;

        protected override void Start()
        {
            var preset = AM3D.program.App.Setting.Get<UGUITextPreset>("NormalTextStyle");
            preset?.ApplyTo(userNameText);

            // With no serialized login button, one is created from the GlobalUI/Button-6px prefab:
            // pivot at the top centre, 15 units below its anchor, 100 by 32.
            if (!loginRegister)
            {
                GameObject buttonItem = Instantiate(ResMgr.Load<GameObject>("GlobalUI/Button-6px"),transform);
                loginRegister = buttonItem.RawComponent<Button>();
                RectTransform buttonItemRect = buttonItem.RawComponent<RectTransform>();
                buttonItemRect.pivot = new Vector2(0.5f, 1);
                buttonItemRect.anchoredPosition = Vector2.down * 15;
                buttonItemRect.sizeDelta = new Vector2(100, 32);
            }
            
            loginRegister?.onClick.AddListener(LoginOrRegister);
            userNameBtn?.onClick.AddListener(OpenUserCenter);
            dropdown?.onClick.AddListener(OpenUserCenter);
            activeMembership?.onClick.AddListener(OpenPurchaseWindow);
        }

        /// <summary>
        /// The last status seen. Starting at -1 makes the first FixedUpdate apply state, unless
        /// StatusCode itself is -1.
        /// </summary>
        int statusCode = -1;
        private void FixedUpdate()
        {
            if (statusCode != AccountCenter.StatusCode)
            {
                if (AccountCenter.IsLogin)
                {
                    OnLoginOrRegister();
                }
                else if (!AccountCenter.IsLogin)
                {
                    LogOut();
                }

                // The head image is set only when logged in and AccountCenter holds one; on
                // logout, LogOut clears it.
                if (AccountCenter.IsLogin && AccountCenter.HeadImage)
                {
                    SetHeadImage();
                }
                statusCode = AccountCenter.StatusCode;
            }
        }


        protected override void OnDestroy()
        {
            // Sets a static flag on HomeNavUserProfile, shared by every block. This file only ever
            // sets it to true, and SetUserProfileState checks it.
            HomeNavUserProfile.isDestroy = true;
        }

        private void LoginOrRegister()
        {
            EvravelDebug.Log("登录账户", "#0F0");
            GlobalCanvas.Singleton.Login();
        }

        internal void OnLoginOrRegister()
        {
            // AuthEnterprise(false) decides the pro state; the displayed name comes from
            // Loginwindow.SigninedUser.
            bool isProVert = AccountCenter.AuthEnterprise(false);
            SetUserProfileState(Loginwindow.SigninedUser.userName, true, isProVert);
        }

        internal void LogOut()
        {
            // Clears both texture and material, so a later login starts without the previous
            // avatar or its rounded material.
            header.texture = null;
            header.material = null;
            SetUserProfileState("", false, false);
        }
        private void OpenUserCenter()
        {
            GlobalCanvas.Singleton.OpenPersonalCenter();
        }

        internal void ClosePersonalCenter()
        {
            GlobalCanvas.SetGreyBackgroundActive(false);
        }

        private void OpenPurchaseWindow()
        {
            GlobalCanvas.Singleton.OpenPurchaseWindow();
        }

        /// <summary>
        /// 关闭购买界面
        /// </summary>
        internal void ClosePurchaseWindow()
        {
            GlobalCanvas.SetGreyBackgroundActive(false);
        }

        /// <summary>
        /// 设置用户头像状态
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="isLogined"></param>
        /// <param name="isProVersion"></param>
        internal void SetUserProfileState(string userName, bool isLogined, bool isProVersion)
        {
            // Logged out shows the default header and the login button. Logged in shows the header
            // and the name button, plus the membership button if not pro or the VIP icon if pro.
            // Example: ("name", true, false) shows the membership button and hides the VIP icon.
            if (!HomeNavUserProfile.isDestroy)
            {
                defaultHeader.gameObject.SetActive(!isLogined);
                header.gameObject.SetActive(isLogined);

                loginRegister.gameObject.SetActive(!isLogined);
                userNameBtn.gameObject.SetActive(isLogined);
                userNameText.text = userName;
                
                activeMembership.gameObject.SetActive(isLogined && !isProVersion);
                vipIcon.gameObject.SetActive(isLogined & isProVersion);
            }
        }
        internal void SetHeadImage()
        {
            header.texture = AccountCenter.HeadImage;
            header.material = ResMgr.CreateRoundedUIMaterial(26,52,52);
        }
    }
}

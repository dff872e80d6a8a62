/*
 * Shows the personal center page in a fixed-size embedded browser popup. The constructor builds
 * the browser and close button and registers OpenPeronalCenter with the app under that name.
 * Opening runs as a coroutine that waits for CreateElements and for the browser. It then builds a
 * page address from the account token and the signed-in user id, and shows the window with the
 * grey background.
 */
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using Browser = PeldaRel.UI.Common.BrowserEwb;

namespace PeldaRel.UI.ServiceUI
{
    public class PersonalCenterWindow : UGUILayout
    {
        private readonly Browser browserEwb;
        private Button closeButton;
        /// <summary>
        /// Set once CreateElements has made the element; WaitCreateElementFinish polls it before
        /// touching the browser.
        /// </summary>
        private bool creatingFlag = false;

        public PersonalCenterWindow()
        {
            name = "PersonalCenter";
            browserEwb = new Browser(
                    "Content",
                    UGUILayoutOptions.Padding(0, 0, 0, 0));

            closeButton = new Button(
                "",
                ResMgr.Load<Sprite>("CloseWindow"),
                ClosePersonalCenter,
                default,
                false,
                UGUILayoutOptions.Size(24, 24, UGUILayoutOption.Align.TopRight, -5, -5));
            closeButton.Transition = ButtonColorBlock.Transparent;

            var buttonColor = ResMgr.Load<QualaDex.Serializable.ColorProfile>("Settings/CloseButtonColors");
            if (buttonColor != null)
            {
                closeButton.Foreground = new ButtonColorBlock
                {
                    Deactived = buttonColor["Deactived"],
                    Actived = buttonColor["Actived"],
                    Hovered = buttonColor["Hovered"],
                    Normal = buttonColor["Normal"],
                };
            }

            AddElements(browserEwb, closeButton);
            AM3D.program.App.ExposeEvent(OpenPeronalCenter, "OpenPeronalCenter", false);
        }

        protected override IEnumerator CreateElements()
        {
            yield return null;

            Element = CreateBlankInstance<PersonalCenterWindowUI>();
            Element.gameObject.AddComponent<GlobalPopupPanel>();
            UpdateGUIOptions();
            // A fixed 440 by 640 window, centred with no offset.
            UGUILayoutOptions.Size(440, 640, UGUILayoutOption.Align.MiddleCenter, 0, 0).Apply(this);
            creatingFlag = true;
        }

        internal void OpenPeronalCenter()
        {
            // Runs the wait as a coroutine, so callers return at once even if the element or
            // browser is not ready yet.
            CoroutineProcessor.Begin(WaitCreateElementFinish(), "等待创建个人中心窗口完成");
        }

        private void ClosePersonalCenter()
        {
            // The element is deactivated directly, before the global canvas is told to close the
            // window.
            Element.gameObject.SetActive(false);
            GlobalCanvas.Singleton.ClosePersonalCenter();
        }

        private IEnumerator WaitCreateElementFinish()
        {
            while (!creatingFlag)
                yield return new WaitForEndOfFrame();

            // The browser component may appear after the element is created; the loop waits until
            // it exists.
            while (!browserEwb?.Browser)
                yield return new WaitForEndOfFrame();

            string animizWeb = "https://www.portal.example";
            string url = "/client/webpage/center/";
            string userToken = PeldaRel.Common.AccountCenter.AccessToken();

            userToken = RemoveTimeSpan(userToken);

            string userId = Loginwindow.SigninedUser.ID.ToString();
            string appId = "YOUR_APP_ID";
            string webPage = $"{animizWeb}{url}?app={appId}&userId={userId}&userToken={userToken}";
            browserEwb.Browser.GoTo(webPage);

            SetVisible(true);

            GlobalCanvas.SetGreyBackgroundActive(true);
        }

        /// <summary>
        /// Keeps everything after the first colon: "120:abc" gives "abc", "a:b:c" gives "b:c", and
        /// a token with no colon comes back unchanged.
        /// </summary>
        private string RemoveTimeSpan(string token)
        {
            if (token.Contains(":"))
            {
                return token.Substring(token.IndexOf(":") + 1);//去除前面的时间差
            }
            return token;
        }
    }

    public class PersonalCenterWindowUI : UIElement
    {
        protected override void OnEnable()
        {
            transform.SetAsLastSibling();
        }

        protected override void OnDisable()
        {
            transform.SetSiblingIndex(1);
        }
    }
}

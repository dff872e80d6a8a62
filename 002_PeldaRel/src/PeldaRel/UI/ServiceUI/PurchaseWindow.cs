/*
 * Shows a modal purchase and account-upgrade page inside an embedded browser. The constructor
 * builds a title bar with a close button over the browser area and exposes OpenPurchaseWindow as
 * an application event. CreateElements instantiates the panel and raises creatingFlag, and
 * AfterCheckUI adds the title text. OpenPurchaseWindow starts a coroutine that waits for the flag
 * and the browser, builds the page address from the signed-in user and access token, navigates,
 * and shows the window over a grey backdrop.
 */
namespace PeldaRel.UI.ServiceUI
{
    using System.Collections;
    using UnityEngine;
    using UnityGUIFramework.Core;
    using UnityGUIFramework.Essential;

    /// <summary>
    /// 购买账号界面
    /// </summary>
    public class PurchaseWindow : UGUILayout
    {
        private Button closeButton;
        private readonly Common.BrowserEwb browserEwb;
        /// <summary>
        /// Set once by CreateElements; WaitCreateElementFinish polls it, so opening before creation
        /// finishes just waits.
        /// </summary>
        private bool creatingFlag = false;

        /// <summary>
        /// 创建购买账号升级窗口
        /// </summary>
        public PurchaseWindow()
        {
            this.name = "PurchaseWindow";

            var titleBar = new UGUILayout("TitleBar",
                UGUILayoutOptions.Height(40),
                UGUILayoutOptions.Background(new Color(1.0f, 1.0f, 1.0f)));

            // The 40-pixel top padding matches the title bar height, so the page starts below the
            // bar.
            this.browserEwb = new Common.BrowserEwb("Content",
                UGUILayoutOptions.Padding(top: 40));

            this.closeButton = new Button("", ResMgr.Load<Sprite>("CloseWindow"), ClosePurchaseWindow, Vector2.zero, false,
                    UGUILayoutOptions.Size(24, 24, anchor: UnityGUIFramework.Core.UGUILayoutOption.Align.TopRight, offsetX: -8, offsetY: -5)
                );

            this.closeButton.Transition = ButtonColorBlock.Transparent;
            // When the color profile is missing, the button keeps the transparent transition with
            // no custom foreground.
            var btnColor = ResMgr.Load<QualaDex.Serializable.ColorProfile>("Settings/CloseButtonColors");
            if (btnColor != null)
            {
                this.closeButton.Foreground = new ButtonColorBlock()
                {
                    Deactived = btnColor["Deactived"],
                    Actived = btnColor["Actived"],
                    Hovered = btnColor["Hovered"],
                    Normal = btnColor["Normal"],
                };
            }

            this.AddElements(titleBar, this.browserEwb);
            titleBar.AddElements(this.closeButton);

            // ------------------ 外 部 调 用 -------------------
            AM3D.program.App.ExposeEvent(new QualaDex.ApplicationInvokeEvent(OpenPurchaseWindow), "OpenPurchaseWindow", false);
        }

        protected override IEnumerator CreateElements()
        {
            yield return null;
            this.Element = this.CreateBlankInstance<PurchaseWindowUI>();
            this.Element.gameObject.AddComponent<GlobalPopupPanel>();
            this.UpdateGUIOptions();
            // Applied after UpdateGUIOptions, giving a fixed 950 by 695 window centered on the
            // parent.
            UGUILayoutOptions.Size(950, 695, anchor: UnityGUIFramework.Core.UGUILayoutOption.Align.Center).Apply(this);
            creatingFlag = true;
        }

        protected override IEnumerator AfterCheckUI()
        {
            yield return null;
            GameObject titleGo = new GameObject("Title");
            // Assumes the created element has a child named TitleBar, which the layout built in
            // the constructor provides.
            titleGo.transform.SetParent(Element.transform.Find("TitleBar"));
            var titleRect = titleGo.AddComponent<RectTransform>();
            var titleText = titleGo.AddComponent<UnityEngine.UI.Text>();
            titleRect.anchorMin = titleRect.anchorMax = titleRect.pivot = new Vector2(0f, 0.5f);
            titleRect.anchoredPosition = new Vector2(25, 0);
            // The rect is only 30 wide; the overflow mode set below lets the text run past it
            // instead of wrapping.
            titleRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 30);
            titleText.text = "购买与账户升级";
            AM3D.program.App.Setting
                .Get<QualaDex.Serializable.UGUITextPreset>("PurchaseWindowTextStyle")
                .ApplyTo(titleText);
            titleText.horizontalOverflow = HorizontalWrapMode.Overflow;
        }

        /// <summary>
        /// 购买账号升级窗口打开
        /// </summary>
        internal void OpenPurchaseWindow()
        {
            CoroutineProcessor.Begin(WaitCreateElementFinish(), "等待创建购买与账户升级窗口完成");
        }

        /// <summary>
        /// 关闭购买账号升级窗口
        /// </summary>
        private void ClosePurchaseWindow()
        {
            // Hides the panel object directly, then calls GlobalCanvas through its
            // ClosePurchaseWindow.
            this.Element.gameObject.SetActive(false);
            GlobalCanvas.Singleton.ClosePurchaseWindow();
        }

        /// <summary>
        /// 购买窗口首次创建
        /// </summary>
        /// <returns></returns>
        private IEnumerator WaitCreateElementFinish()
        {
            while (creatingFlag == false)
            {
                yield return new WaitForEndOfFrame();
            }

            // Waits until the embedded browser has been created before navigating.
            while (!this.browserEwb?.Browser)
            {
                yield return new WaitForEndOfFrame();
            }

            //网页接口url
            var webSiteUrl = "https://www.vendor.example";
            var serverUrl = "/client/webpage/purchase/v2";
            var token = PeldaRel.Common.AccountCenter.AccessToken();
            // The access token has any prefix up to its first colon removed before it goes into
            // the query.
            token = RemoveTimeSpan(token);
            var id = Loginwindow.SigninedUser.ID.ToString();
            var app = "YOUR_APP_ID";
            // Query parameters are joined in a fixed order: app, userId, userToken.
            var param = "?app=" + app + "&userId=" + id + "&userToken=" + token;
            var url = webSiteUrl + serverUrl + param;
            this.browserEwb.Browser.GoTo(url);
            this.SetVisible(true);
            GlobalCanvas.SetGreyBackgroundActive(true);
        }

        /// <summary>
        /// Keeps everything after the first colon, so "x:abc" becomes "abc". A token without a
        /// colon is returned unchanged, and a token ending in a colon gives an empty result.
        /// </summary>
        private string RemoveTimeSpan(string token)
        {
            if (token.Contains(":"))
            {
                return token.Substring(token.IndexOf(":") + 1);
            }
            return token;
        }
    }
}

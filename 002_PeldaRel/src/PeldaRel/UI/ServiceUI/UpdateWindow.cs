/*
 * Shows release notes for an available client update in an embedded browser and lets the user
 * download and run the installer. The constructor builds the browser, a close button and a
 * bottom-right bar with update-now and update-later buttons. Update now disables its own button,
 * turns the other into a cancel button and starts a coroutine that downloads the package to the
 * download folder while showing progress. On success a yes/no box either launches the installer
 * and quits or closes the window. Closing sets isRead, which WaitCheckWindow waits for.
 */
namespace PeldaRel.UI.ServiceUI
{
    using System.Collections;
    using System.Diagnostics;
    using System.IO;
    using UnityEngine;
    using UnityEngine.Networking;
    using UnityGUIFramework.Core;
    using UnityGUIFramework.Essential;

    /// <summary>
    /// 客户端自动更新下载更新包界面
    /// </summary>
    public class UpdateWindow : UGUILayout
    {
        /// <summary>
        /// Supplies the description page address and the package file address; both are read after
        /// construction.
        /// </summary>
        private CheckUpdateResponse updateResponse;
        private Common.BrowserEwb browserEwb;
        private Button closeButton;
        private UGUILayout editBar;
        private UpdateButton updateLaterBtn;
        private UpdateButton updateNowBtn;
        /// <summary>
        /// Assigned when the download starts. CancelUpdate aborts it, and CancelUpdate is wired as
        /// a click action only inside UpdateNow.
        /// </summary>
        private UnityWebRequest webRequest;
        private string filePath;
        /// <summary>
        /// 玩家是否已经阅读
        /// </summary>
        private bool isRead = false;

        /// <summary>
        /// 自动更新窗口
        /// </summary>
        /// <param name="name">界面名称</param>
        /// <param name="updateResponse">自动更新返回内容</param>
        public UpdateWindow(string name, CheckUpdateResponse updateResponse)
        {
            this.name = name;
            this.updateResponse = updateResponse;
            this.InitializeComponents();
        }

        /// <summary>
        /// 初始化布局
        /// </summary>
        private void InitializeComponents()
        {
            this.browserEwb = new Common.BrowserEwb("BrowserEwb", UGUILayoutOptions.Padding(0));

            this.closeButton = new Button("", ResMgr.Load<Sprite>("CloseWindow"), CloseWindow, Vector2.zero, false,
                    UGUILayoutOptions.Size(24, 24, anchor: UnityGUIFramework.Core.UGUILayoutOption.Align.TopRight, offsetX: -10, offsetY: -10)
                );
            this.closeButton.Transition = ButtonColorBlock.Transparent;
            var btnColor = ResMgr.Load<QualaDex.Serializable.ColorProfile>("Settings/CloseButtonColors");
            if (btnColor != null)
            {
                this.closeButton.Foreground = new ButtonColorBlock()
                {
                    Normal = btnColor["Normal"],
                    Hovered = btnColor["Hovered"],
                    Actived = btnColor["Actived"],
                    Deactived = btnColor["Deactived"],
                };
            }

            // A 215 by 37 bar offset -20, 15 from the bottom-right corner. The two 92-wide buttons
            // plus 13 spacing take 197 of its 215 width.
            this.editBar = new UGUILayout("Edit Bar",
               UGUILayoutOptions.Size(215, 37,
               anchor: UnityGUIFramework.Core.UGUILayoutOption.Align.BottomRight,
               offsetX: -20,
               offsetY: 15),
               UGUILayoutOptions.AutoLayoutHorizon(13));

            this.updateNowBtn = new UpdateButton("Update Now Button",
                color: new Color(0.03f, 0.46f, 0.91f),
                isHideRectBox: false,
                onClick: this.UpdateNow,
                text: "立即更新",
                textStyle: "NormalTextStyle",
                UGUILayoutOptions.Size(92, 36));

            this.updateLaterBtn = new UpdateButton("Update Later Button",
                color: new Color(1, 1, 1),
                isHideRectBox: true,
                onClick: CloseWindow,
                text: "稍后更新",
                textStyle: "UpdateLaterBtnTextStyle",
                UGUILayoutOptions.Size(92, 36));

            this.AddElements(this.browserEwb, this.closeButton, this.editBar);
            this.editBar.AddElements(this.updateNowBtn, this.updateLaterBtn);
        }
        protected override IEnumerator CreateElements()
        {
            yield return null;
            this.Element = this.CreateBlankInstance<UpdateWindowUI>();
            this.UpdateGUIOptions();
            // Applied after UpdateGUIOptions, giving a fixed 800 by 530 window centered on the
            // parent. The grey backdrop is turned on as soon as the window is created.
            UGUILayoutOptions.Size(800, 530, anchor: UnityGUIFramework.Core.UGUILayoutOption.Align.Center).Apply(this);
            GlobalCanvas.SetGreyBackgroundActive(true);
        }

        protected override IEnumerator AfterCheckUI()
        {
            // Waits until the embedded browser exists before loading the release notes page.
            while (!browserEwb?.Browser)
            {
                yield return new WaitForEndOfFrame();
            }
            this.browserEwb.Browser.GoTo(updateResponse.data.DescriptionURL);
        }

        /// <summary>
        /// 窗口打开
        /// </summary>
        internal void OpenWindow()
        {
            GlobalCanvas.SetGreyBackgroundActive(true);
            this.SetVisible(true);
        }

        /// <summary>
        /// 窗口关闭
        /// </summary>
        internal void CloseWindow()
        {
            this.SetVisible(false);
            // Any close, including a cancel or declining the install, marks the notes as read and
            // releases WaitCheckWindow.
            this.isRead = true;
            GlobalCanvas.SetGreyBackgroundActive(false);
        }

        /// <summary>
        /// 更新下载按钮按下
        /// </summary>
        internal void UpdateNow()
        {
            // Requires both buttons' components to exist, so this is valid only after the layouts
            // have been checked.
            this.updateNowBtn.updateButtonCom.SetInteractable(false);
            // Reinitializes the later button in place as a cancel button, passing CancelUpdate as
            // its click action.
            this.updateLaterBtn.updateButtonCom.Initialize("Cancel Update Button", new Color(1, 1, 1), false, CancelUpdate, "取消更新", "");
            CoroutineProcessor.Begin(AsyncDownloadPackage(), "异步下载软件安装包");
        }

        /// <summary>
        /// 取消更新
        /// </summary>
        internal void CancelUpdate()
        {
            // After Abort the request reports done with an error. The download coroutine then
            // leaves through its error branch without offering to install.
            this.webRequest.Abort();
            this.CloseWindow();

            GlobalCanvas.MessageBox("更新", "已取消更新软件");

            if (File.Exists(this.filePath))
            {
                File.Delete(this.filePath);
            }
        }

        /// <summary>
        /// 异步下载软件安装包
        /// </summary>
        /// <returns></returns>
        private IEnumerator AsyncDownloadPackage()
        {
            // The saved file takes the last segment of the package address as its name; an address
            // ending in setup.exe saves as setup.exe under Storage.Download.
            var fileName = Path.GetFileName(this.updateResponse.data.FileURL);
            this.filePath = Path.Combine(Storage.Download, fileName);
            this.webRequest = new UnityWebRequest(this.updateResponse.data.FileURL);
            this.webRequest.downloadHandler = new DownloadHandlerFile(this.filePath);
            var asyncOperation = this.webRequest.SendWebRequest();

            while (webRequest.isDone == false)
            {
                // progress runs from 0 to 1 and is handed to the button each frame until the
                // request finishes.
                this.updateNowBtn.updateButtonCom.SetText(asyncOperation.progress);
                yield return new WaitForEndOfFrame();
            }

            // On any error the coroutine ends silently, leaving the disabled update button and the
            // cancel button in place.
            if (!string.IsNullOrWhiteSpace(webRequest.error))
            {
                yield break;
            }
            else
            {
                this.updateNowBtn.updateButtonCom.SetText(1f);
                GlobalCanvas.MessageBoxYesNo("即将退出软件，进行安装", this.DownloadFinish, "更新软件");
            }
        }

        /// <summary>
        /// 更新包下载完成
        /// </summary>
        private void DownloadFinish(bool flag)
        {
            if (flag)
            {
                // Starts the downloaded file as a process, then force-quits the app.
                Process.Start(new ProcessStartInfo { FileName = filePath });
                AM3D.program.ForceQuit(false);
            }
            else
            {
                this.CloseWindow();
            }

        }
        
        /// <summary>
        /// 玩家阅读完后方可关闭更新窗话进行登录
        /// </summary>
        /// <returns></returns>
        internal IEnumerator WaitCheckWindow()
        {
            while (this.isRead == false) yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// 自动更新面板
    /// </summary>
    internal class UpdateWindowUI : UIElement
    {
        /// <summary>
        /// Keeps the update panel on top of its siblings while shown; OnDisable returns it to index
        /// 1.
        /// </summary>
        protected override void OnEnable()
        {
            this.transform.SetAsLastSibling();
        }

        protected override void OnDisable()
        {
            this.transform.SetSiblingIndex(1);
        }
    }
}

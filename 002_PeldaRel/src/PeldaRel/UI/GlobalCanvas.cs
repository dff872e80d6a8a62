/*
 * Builds and owns a process-wide UI root: one persistent GameObject with a popup canvas (sorting
 * order 95), a window-control canvas holding a resize handle (98) and a topmost canvas (99), plus
 * a dimming mask, cursor and timer graphics and a full-screen loading cover. The Singleton getter
 * starts this construction as a coroutine on first access and returns null until the nested
 * behaviour component holds the GlobalCanvas instance, so the static coroutine entry points wait
 * on isReady before touching it. Dialogs, colour pickers and the TTS, subtitle, account, update
 * and notice windows are created lazily under uiCanvas. Each is registered with the behaviour and
 * built in the background through CheckUI. Every frame the behaviour hides the grey mask once no
 * registered panel or message box is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Evravel.AnimizRest;
using QualaDex;
using QualaDex.Serializable;
using UnityEngine.UI;
using PeldaRel.Common;
using PeldaRel.EditorUI;
using PeldaRel.FIleBrowser;
using PeldaRel.Module;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityGUIFramework.Instance;
using PeldaRel.ExAssets;
using PeldaRel.Module.BuildBoard;
using PeldaRel.UI.ColorUI;
using PeldaRel.UI.EvravelEditor;
using PeldaRel.UI.ServiceUI;
using PeldaRel.UI.TTS;
using Image = UnityEngine.UI.Image;
using static UnityEngine.Object;

namespace PeldaRel.UI
{
    /// <summary>
    /// The constructor is private and is called from genGlobalCanvas, so the one live instance is
    /// reached through the behaviour component's GlobalPopupCanvas field.
    /// </summary>
    public class GlobalCanvas : UGUIElement
    {
        /// <summary>
        /// Shared cursor graphic; null until genOtherGraphicInstance runs near the end of canvas
        /// creation.
        /// </summary>
        static CursorGraphic m_CursorGraphic;
        public static CursorGraphic CursorGraphic => m_CursorGraphic;

        /// <summary>
        /// Parents the cursor prefab to the topmost canvas and attaches a CursorGraphic to the new
        /// object, so it needs TopmostCanvas, which genTopmostEventCanvas sets earlier in
        /// CreateGlobalCanvasInstance.
        /// </summary>
        private static void createCursorGraphicInstance()
        {
            var prefab = ResMgr.Load<GameObject>("Prefabs/GUIPrefab/cursorGraphic");
            var c = Singleton.TopmostCanvas.Canvas;
            var canvasTransform = c.transform;

            // Local position, rotation and scale are reset after instantiation so the cursor
            // starts at the canvas origin whatever transform the prefab was saved with.
            var go = Instantiate(prefab, canvasTransform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;

            // The RectTransform's gameObject is the instantiated object itself, so the
            // CursorGraphic sits on the root of the cursor prefab.
            m_CursorGraphic = go.RawComponent<RectTransform>().gameObject.AddComponent<CursorGraphic>();
        }

        /// <summary>
        /// Created once by InitializedGlobalUIContent, which calls CreateFileBrowser when this
        /// field is still null.
        /// </summary>
        internal FileBrowser fileBrowser;
        internal StorageInfoProvider provider;
        /// <summary>
        /// Builds a 1040 by 720 centred browser whose background colour is read from the loaded
        /// colour profile, parents it to the popup canvas and registers it, so the mask check
        /// counts it while it is visible.
        /// </summary>
        void CreateFileBrowser()
        {
            var style = ResMgr.Load<ColorProfile>("Settings/FileBrowserColors");

            fileBrowser = new FileBrowser("文件浏览器界面",
                UGUILayoutOptions.Size(1040, 720, UGUILayoutOption.Align.MiddleCenter),
                UGUILayoutOptions.Background(style["浏览器背景颜色"], "BackGround_Rect_6"));

            fileBrowser.Parent = uiCanvas;

            // Registration is what lets behaviour.CheckGreyMaskShouldDisable keep the grey mask up
            // while this browser's element is active.
            entryObject.AddConstPanel(fileBrowser);

            // CheckUI runs as a background coroutine, so the browser's Element may not exist yet
            // when this method returns.
            CoroutineProcessor.Begin(fileBrowser.CheckUI(), $"绘制文件浏览器界面");
        }
        PeldaRel.Module.BuildBoard.PPTImportPanel pptImportPanel;

        internal PPTImportPanel PPTImportPanel => pptImportPanel;
        /// <summary>
        /// Same creation pattern as CreateFileBrowser; InitEditorGlobalUIContent calls it when
        /// pptImportPanel is still null.
        /// </summary>
        void CreatePPTImportPanel()
        {
            pptImportPanel = new PPTImportPanel("PPT Import Panel");

            pptImportPanel.Parent = uiCanvas;

            entryObject.AddConstPanel(pptImportPanel);

            CoroutineProcessor.Begin(pptImportPanel.CheckUI(), $"创建PPT导入面板");
        }

        /// <summary>
        /// Root GameObject of the whole canvas tree; genGlobalCanvas assigns it before awaiting
        /// CheckUI because checkMe reads it.
        /// </summary>
        private GameObject body;
        /// <summary>
        /// Popup canvas created in the constructor; most lazily created windows below use it as
        /// their Parent.
        /// </summary>
        internal UGUICanvas uiCanvas;
        /// <summary>
        /// Resolves through the behaviour and stays null until genTopmostEventCanvas stores the
        /// topmost canvas there.
        /// </summary>
        internal UGUICanvas TopmostCanvas => entryObject.TopmostCanvas;

        /// <summary>
        /// Assigned last in genGlobalCanvas; isReady becomes true once this is set and its
        /// GlobalPopupCanvas is non-null.
        /// </summary>
        private static GlobalCanvas.behaviour entryObject;
        /// <summary>
        /// Holds the creation coroutine started by the Singleton getter, so repeated access during
        /// startup does not start a second construction from there.
        /// </summary>
        private static CoroutineProcessor createProcessing;

        public static bool AnyWindowActived { get; internal set; }
        /// <summary>
        /// The popup canvas is added as a child at construction; genGlobalCanvas reads
        /// uiCanvas.Canvas only after this element's CheckUI has finished.
        /// </summary>
        private GlobalCanvas()
        {
            uiCanvas = new UGUICanvas();
            Children.Add(uiCanvas);
        }

        internal static void PopupFontSelection(RectTransform rectTransform, Action<UnityFontInfo> onSetSelectFontInfo)
        {
        }

        /// <summary>
        /// Binds Element to the UIElement found on body and puts body at the world origin with unit
        /// scale and no rotation; body must already be assigned, which genGlobalCanvas does before
        /// awaiting CheckUI.
        /// </summary>
        protected override IEnumerator checkMe()
        {
            Element = body.RawComponent<UIElement>();
            body.transform.position = Vector3.zero;
            body.transform.localScale = Vector3.one;
            body.transform.eulerAngles = Vector3.zero;

            yield return null;
        }

        internal static void PickColor(Color color, Action<Color> callback)
        {
            EvravelDebug.NotImplementedException();
        }

        internal static void PickColorHDR(Color hdrBase, float intensity, Action<Color, float> callback)
        {
            EvravelDebug.NotImplementedException();
        }

        /// <summary>
        ///预览资源
        /// </summary>
        /// <param name="previewApplyClicked">使用预览</param>
        internal static void PreviewAsset(AnimizAssetInfo asset, Action previewApplyClicked)
        {
            // The PreviewWindow getter creates and registers the window on first use; opening then
            // runs as a coroutine labelled with the asset's name.
            CoroutineProcessor.Begin(Singleton.PreviewWindow.OpenWindow(asset, previewApplyClicked), $"预览资源[{asset.name}]");
        }



        /// <summary>
        /// Backing field for the login window; LogOut destroys the window's GameObject and clears
        /// this so the getter builds a new one next time.
        /// </summary>
        Loginwindow m_loginWindow;
        /// <summary>
        /// On first access this creates the window, parents and registers it and starts its build,
        /// then returns null for that call; later calls return the stored instance, so a null
        /// result means the window was just created.
        /// </summary>
        Loginwindow loginWindow
        {
            get
            {
                if (m_loginWindow == null)
                {
                    m_loginWindow = new Loginwindow();
                    m_loginWindow.Parent = uiCanvas;

                    entryObject.AddConstPanel(m_loginWindow);
                    CoroutineProcessor.Begin(m_loginWindow.CheckUI(), $"construct login window");
                    return null;
                }
                else
                    return m_loginWindow;
            }
        }
        public void Login()
        {
            if (loginWindow == null)
            {
                loginWindow.LoginLater();
                return;
            }

            // The mask is raised before the login window opens so it shows over a dimmed
            // background; the behaviour lowers it again once no registered panel is active.
            SetGreyBackgroundActive(true);

            loginWindow.Login();
        }

        public void OnUserLogin()
        {
            // SafeRun runs AccountCenter.OnUserLogin with the given error text instead of letting
            // an exception escape from here.
            Program.SafeRun(AccountCenter.OnUserLogin, "安全运行的时候发生了错误");
        }
        /// <summary>
        /// After logging out of the window and the account, the account-related windows are
        /// destroyed and their fields cleared, so the next access through each lazy getter
        /// constructs a new instance.
        /// </summary>
        public void LogOut()
        {
            loginWindow.LogOut();
            AccountCenter.LogOut();

            if (personalCenterWindow != null) {
                Destroy(personalCenterWindow.Element.gameObject);
                personalCenterWindow = null;
            }
            if (purchaseWindow != null) {
                Destroy(purchaseWindow.Element.gameObject);
                purchaseWindow = null;
            }
            if (userProfilePanel != null) {
                Destroy(userProfilePanel.Element.gameObject);
                userProfilePanel = null;
            }
            if (m_loginWindow != null)
            {
                Destroy(m_loginWindow.Element.gameObject);
                m_loginWindow = null;
            }
        }

        /// <summary>
        /// Waits for the canvas, fetches update info once, and stops on user cancel, network error
        /// or a running version that already matches; otherwise it opens the update window and
        /// waits for it to be done.
        /// </summary>
        public static IEnumerator CheckUpdatesAsync()
        {
            EvravelDebug.Tips("检查更新");
            yield return waitGlobalCanvasInstance();
            // AsyncDowmloadUpdateMsg sends a request only while updateResponse is null; on a later
            // call the cached response is reused and the cancel and error flags keep their
            // previous values.
            yield return Singleton.AsyncDowmloadUpdateMsg();
            if (Singleton.isCancelCheckUpdate || Singleton.isNetworkError)
                yield break;
            if (!Singleton.IsNeedUpdate())
                yield break;
            // On first access the UpdateWindow getter builds the window from the cached
            // updateResponse.
            Singleton.UpdateWindow.OpenWindow();
            yield return Singleton.UpdateWindow.WaitCheckWindow();
        }

        /// <summary>
        /// With auto-login enabled it starts Login and waits until the login window leaves its
        /// login state; otherwise it hides an existing login window through the backing field,
        /// which avoids creating one through the getter.
        /// </summary>
        public static IEnumerator CheckAutoLoginAsync()
        {
            yield return waitGlobalCanvasInstance();
            if (AM3D.program.Setting.Autologin)
            {
                Singleton.Login();
                yield return Singleton.loginWindow.WaitNotAtLoginState();
            }
            else
            {
                Singleton.m_loginWindow?.SetVisible(false);
            }
        }

        public static IEnumerator CheckNotificateAsync()
        {
            yield return waitGlobalCanvasInstance();
            // GetNotificationData sets isGetNotificationDone only after a successful download and
            // parse, so failures and cancels skip the display step.
            yield return Singleton.GetNotificationData();
            if (Singleton.isGetNotificationDone)
                yield return Singleton.HandleNotificationData(Singleton.notifications);
        }

        /// <summary>
        /// Unlike CheckNotificateAsync this does not wait for readiness, so Singleton must already
        /// be built; isManual true re-shows notices already seen and reports when none apply.
        /// </summary>
        public static IEnumerator ManualCheckNotification()
        {
            yield return Singleton.GetNotificationData();
            if (Singleton.isGetNotificationDone)
                yield return Singleton.HandleNotificationData(Singleton.notifications, true);
        }

        /// <summary>
        /// Runs the construction inline when the canvas is not ready and does nothing when it is.
        /// </summary>
        public static IEnumerator CheckGlobalCanvas()
        {
            if (!isReady)
                yield return CreateGlobalCanvasInstance();

        }
        /// <summary>
        /// Waiting for the end of the frame lets the mask change be drawn before the caller
        /// continues.
        /// </summary>
        public static IEnumerator EnableGreyMasksCor()
        {
            SetGreyBackgroundActive(true);
            yield return new WaitForEndOfFrame();
        }
        public static IEnumerator DisableGreyMasks()
        {
            SetGreyBackgroundActive(false);
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// The mask is moved to the first sibling under the popup canvas so it draws behind every
        /// popup there; Background is set by genGlobalMask, so this must not run before canvas
        /// creation reaches that step.
        /// </summary>
        public static void SetGreyBackgroundActive(bool visible)
        {
            entryObject.Background.transform.SetAsFirstSibling();
            entryObject.Background.gameObject.SetActive(visible);
        }

        /// <summary>
        /// Reports whether the grey mask is currently active in the hierarchy; before the behaviour
        /// or the mask exists the null-conditional chain leaves the result false.
        /// </summary>
        public static bool GetForgroundPopUpState()
        {
            bool bReturn = false;

            GameObject go = entryObject?.Background?.gameObject;
            if (null != go) 
            {
                bReturn = go.activeInHierarchy;
            }

            return bReturn;
        }

        /// <summary>
        /// Polls once per frame until isReady; it does not start construction itself, so something
        /// must touch Singleton or run CheckGlobalCanvas for it to finish.
        /// </summary>
        static IEnumerator waitGlobalCanvasInstance()
        {
            while (!isReady)
                yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Returns the instance once ready; before that it starts construction once, guarded by
        /// createProcessing, and returns null. Example: the first call at startup starts the
        /// coroutine and returns null, and any call after genGlobalCanvas has set entryObject
        /// returns the instance.
        /// </summary>
        public static GlobalCanvas Singleton
        {
            get
            {
                if (isReady)
                    return entryObject?.GlobalPopupCanvas;
                else
                {
                    if (createProcessing == null)
                        createProcessing = CoroutineProcessor.Begin(CreateGlobalCanvasInstance(), $"创建全局UI画布");
                    return null;
                }
            }
        }
        public static bool isReady
        {
            get
            {
                try
                {
                    // The behaviour is tested with Unity's bool conversion, so a destroyed
                    // component counts as not ready.
                    return entryObject && entryObject.GlobalPopupCanvas != null;
                }
                catch
                {

                    // Any exception raised while checking is reported as not ready rather than
                    // passed to the caller.
                    return false;
                }
            }
        }
        /// <summary>
        /// Builds the shared hidden dialogs and progress bars first, awaiting each one, then adds
        /// the file browser and the latest-version window when missing; Singleton must already be
        /// ready because it is used directly.
        /// </summary>
        public static IEnumerator InitializedGlobalUIContent()
        {
            yield return Singleton.getMsgBoxReady();

            if (Singleton.fileBrowser == null)
            {
                Singleton.CreateFileBrowser();
            }

            if (Singleton.lattestVersionWindow == null)
                Singleton.CreateLattestVersionWindow();
        }

        /// <summary>
        /// For each editor panel that is still null it creates the panel, registers it, awaits its
        /// build and then hides it, so the panels exist but start closed; the voice binding and PPT
        /// panels instead build in background coroutines.
        /// </summary>
        public static IEnumerator InitEditorGlobalUIContent()
        {
            if (Singleton.TTSPanel == null)
            {
                var setter = new TTSPage("语音合成");
                // Sends the TTS page's purchase action to the purchase window through a static
                // wrapper.
                setter.BuyFun = OpenPurchaseFromTTS;
                Singleton.uiCanvas.AddElements(setter);
                entryObject.AddConstPanel(setter);
                // The field is set before awaiting restoreTTSPanelAsync because that coroutine
                // reads TTSPanel rather than the local variable.
                Singleton.TTSPanel = setter;
                yield return Singleton.restoreTTSPanelAsync();
                // CloseTTSWindow hides the panel when it is active in the hierarchy, leaving it
                // built but closed.
                Singleton.CloseTTSWindow();
            }

            if (Singleton.argbPopPanel == null)
            {
                var setter = new ARGBPopPanel("ARGB面板");

                Singleton.uiCanvas.AddElements(setter);
                entryObject.AddConstPanel(setter);
                // As with TTS, the field must be assigned before RestoreARGBPanel runs, since that
                // coroutine builds argbPopPanel.
                Singleton.argbPopPanel = setter;
                yield return Singleton.RestoreARGBPanel();
                Singleton.CloseARGBPopPanel();
            }

            if (Singleton.hvsPopPanel == null)
            {
                var setter = new HVSPopPanel("HVS面板");

                Singleton.uiCanvas.AddElements(setter);
                entryObject.AddConstPanel(setter);
                Singleton.hvsPopPanel = setter;
                yield return Singleton.RestoreHVSPanel();
                Singleton.CloseHVSPopPanel();
            }

            if (Singleton.subtitlesPanel == null)
            {
                var setter = new SubtitlesPage("字幕设置");

                Singleton.uiCanvas.AddElements(setter);
                entryObject.AddConstPanel(setter);
                Singleton.subtitlesPanel = setter;
                yield return Singleton.restoreSubtitlesAsync();
                Singleton.CloseSubtitlesWindow();
            }

            // This window's single instance is held in a static field on its own class, so that
            // field is checked here rather than one on this class.
            if (CharacterAnimationsWindow.singleton == null)
            {
                //创建角色动画窗口
                CreateCharacterAnimationsWindowInstance();
            }

            if (Singleton.VoiceBindingPanel == null)
            {
                Singleton.CreateVoiceBindingPanel();
            }

            if (Singleton.pptImportPanel == null)
            {
                Singleton.CreatePPTImportPanel();
            }
        }


        /// <summary>
        /// Static wrapper so the purchase opening can be assigned to the TTS page's BuyFun
        /// delegate.
        /// </summary>
        static void OpenPurchaseFromTTS()
        {
            Singleton.OpenPurchaseWindow();
        }

        /// <summary>
        /// The order matters: genGlobalCanvas sets entryObject, which makes Singleton usable;
        /// genTopmostEventCanvas sets the topmost canvas the cursor, timer and loading cover use;
        /// genGlobalMask sets Background; and the starting window needs the loading cover as its
        /// parent.
        /// </summary>
        static IEnumerator CreateGlobalCanvasInstance()
        {
            //加载确认编辑界面展示范围后再生成
            yield return new WaitForEndOfFrame();

            GameObject go = new GameObject("[全局画布 - 系统]");
            // DontDestroyOnLoad keeps the root, and with it all three canvases, alive across scene
            // loads.
            DontDestroyOnLoad(go);

            yield return genGlobalCanvas(go);
            yield return genSystemEventCanvas(go);
            yield return genTopmostEventCanvas(go);
            yield return genOtherGraphicInstance(go);

            genGlobalMask(go);
            genViewBlockMaskGlobal();
            genStartingWindow();
        }

        /// <summary>
        /// Synchronous setup wrapped in an iterator so it can be awaited in the creation sequence
        /// like the other steps.
        /// </summary>
        private static IEnumerator genOtherGraphicInstance(GameObject go)
        {
            createCursorGraphicInstance();
            genCircleImage();

            yield break;
        }

        /// <summary>
        /// Creates a CircleTimerGraphic under the topmost canvas and calls its Init right after
        /// adding it.
        /// </summary>
        private static void genCircleImage()
        {
            GameObject circleTimer = new GameObject();
            Canvas c = Singleton.TopmostCanvas.Canvas;
            var parent = CursorGraphic;
            circleTimer.transform.SetParent(c.transform);
            circleTimer.AddComponent<CircleTimerGraphic>().Init();
            circleTimer.name = "CircleTimerGraphic";
        }
        /// <summary>
        /// Full-screen cover on the topmost canvas, filled with the main background colour; at
        /// sorting order 99 it draws over the popup (95) and window-control (98) canvases, and it
        /// is stored as uiLoadingMask for the starting window.
        /// </summary>
        private static void genViewBlockMaskGlobal()
        {
            var canvas = Singleton.TopmostCanvas.Canvas;
            var go = new GameObject("[Home UI Is Loading..]");
            go.AddComponent<TransformSetAsLastSibling>();
            var container = canvas.transform;

            go.transform.SetParent(container);
            go.transform.localScale = Vector3.one;
            go.transform.localEulerAngles = Vector3.zero;
            var rt = go.RawComponent<RectTransform>();
            // Pivot and minimum anchor at zero, maximum anchor at one and zero offsets make the
            // rect fill its parent exactly.
            rt.pivot = rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = rt.offsetMax = Vector2.zero;


            var img = go.AddComponent<Image>();
            img.color = ResMgr.GenericColors["主背景色"];

            Singleton.uiLoadingMask = go;
        }
        private static void genStartingWindow()
        {
            // The starting window is a child of the loading cover, so hiding or destroying
            // uiLoadingMask also removes it; the instance is kept in aboutSoftwarePage.
            var res = ResMgr.Load<RectTransform>("ServiceUI/StartingWindow");
            Singleton.aboutSoftwarePage = Instantiate(res, Singleton.uiLoadingMask.transform);
            Singleton.aboutSoftwarePage.name = "正在启动中...";
        }
        /// <summary>
        /// Creates the dimming image, black at alpha 0.4, stretched over the popup canvas and
        /// stored as the behaviour's Background; a new GameObject starts active, so the mask shows
        /// until the behaviour's next Update finds no active registered panel.
        /// </summary>
        private static void genGlobalMask(GameObject go)
        {
            //遮罩
            var maskGo = new GameObject("Mask");
            var rootCanvas = entryObject.GlobalPopupCanvas.uiCanvas;
            var rootUGUICanvas = rootCanvas.Canvas;
            maskGo.transform.SetParent(rootUGUICanvas.transform);
            maskGo.transform.localPosition = Vector3.zero;
            maskGo.transform.localEulerAngles = Vector3.zero;
            maskGo.transform.localScale = Vector3.one;

            var rect = maskGo.transform.RawComponent<RectTransform>();

            rect.SetAsDefaultValue();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector3.one;
            rect.pivot = Vector2.zero;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;

            var img = entryObject.Background = maskGo.AddComponent<Image>();
            img.color = new Color(0, 0, 0, 0.4f);

            // A CanvasPanelMgr component is attached to the mask object itself.
            maskGo.gameObject.AddComponent<CanvasPanelMgr>();
        }
        /// <summary>
        /// Builds the window-control canvas at sorting order 98 with a resize handle in its
        /// bottom-right corner, gives the handle a transparent 40 by 40 raycast child, and wires
        /// the VmdWindowDragResize on the handle to its graphic and two colours.
        /// </summary>
        private static IEnumerator genSystemEventCanvas(GameObject go)
        {
            UGUICanvas can2ui = new UGUICanvas();
            UnityGUIFramework.Essential.Image imgBlock = new UnityGUIFramework.Essential.Image("ResizeWindowIcon", "resizeWnd");
            can2ui.Children.Add(imgBlock);
            imgBlock.Parent = can2ui;
            // Both the canvas and the handle image are fully built before their Canvas, Rect and
            // Element are used below.
            yield return can2ui.CheckUI();

            yield return imgBlock.CheckUI();

            var uGUICanvas = can2ui;
            uGUICanvas.Canvas.sortingOrder = 98;
            go.transform.SetAsLastSibling();
            uGUICanvas.Canvas.transform.SetParent(go.transform);
            uGUICanvas.Rect.localPosition = Vector3.zero;
            uGUICanvas.Canvas.name = "[窗体控件]";

            RectTransform rect = imgBlock.Element.Rect;
            // Vector2.right is (1, 0), so with pivot and anchors there and a zero anchored
            // position the handle's corner sits exactly on the canvas's bottom-right corner.
            rect.anchorMin = rect.pivot = Vector2.right;
            rect.anchorMax = Vector2.right;
            rect.anchoredPosition = Vector2.zero;
            imgBlock.SetNativeSize();
            imgBlock.SetColor(ResMgr.GenericColors["缩放窗体控件颜色"]);

            var windowResize = imgBlock.Element.RawComponent<VmdWindowDragResize>();
            MaskableGraphic lg1 = imgBlock.Element.gameObject.GetComponent<MaskableGraphic>();
            lg1.raycastTarget = true;

            // The transparent child is a raycast target, so pointer hits on its 40 by 40 area land
            // in the handle's hierarchy even though nothing is visible there.
            var bg = new GameObject("touchArea");
            bg.transform.SetParent(imgBlock.Element.transform);
            var bgTransform = bg.RawComponent<RectTransform>();
            bgTransform.localPosition = Vector3.zero;
            bgTransform.localScale = Vector3.one;
            bgTransform.localRotation = Quaternion.identity;
            bgTransform.SetAsDefaultValue();
            bgTransform.sizeDelta = Vector2.one * 40;
            bgTransform.anchoredPosition = Vector3.zero;
            var cs = bg.RawComponent<Image>();
            cs.raycastTarget = true;
            cs.color = new Color(0, 0, 0, 0);

            // The drag-resize component is given the handle's own graphic as mainGraphic,
            // alongside ColorA and ColorB.
            windowResize.mainGraphic = lg1;


            windowResize.ColorA = ResMgr.GenericColors["缩放窗体控件颜色"];
            windowResize.ColorB =Color.red;
        }
        #region 宽高自适应掩码
        /// <summary>
        /// Sorting order 99 is the highest of the three canvases; storing the canvas on the
        /// behaviour is what makes TopmostCanvas resolve.
        /// </summary>
        private static IEnumerator genTopmostEventCanvas(GameObject go)
        {
            var canvas = new UGUICanvas();
            {
                yield return canvas.CheckUI();
            }

            canvas.Canvas.sortingOrder = 99;
            go.transform.SetAsLastSibling();
            canvas.Canvas.transform.SetParent(go.transform);

            entryObject.TopmostCanvas = canvas;
            canvas.Element.name = "[系统顶层画布]";
        }
        #endregion
        /// <summary>
        /// Adds the behaviour, creates the GlobalCanvas and sets body before awaiting CheckUI,
        /// gives the popup canvas sorting order 95 under the root, and publishes the behaviour as
        /// entryObject last, so isReady is not true until the popup canvas is built.
        /// </summary>
        private static IEnumerator genGlobalCanvas(GameObject go)
        {
            GlobalCanvas.behaviour com = go.AddComponent<GlobalCanvas.behaviour>();
            com.GlobalPopupCanvas = new GlobalCanvas();
            com.GlobalPopupCanvas.body = go;
            yield return com.GlobalPopupCanvas.CheckUI();

            var uGUICanvas = com.GlobalPopupCanvas.uiCanvas;

            uGUICanvas.Canvas.sortingOrder = 95;
            go.transform.SetAsLastSibling();
            {
                uGUICanvas.Canvas.transform.SetParent(go.transform);
                uGUICanvas.Rect.localPosition = Vector3.zero;
            }

            entryObject = com;
        }



        /// <summary>
        /// Destroys the four editor panels that InitEditorGlobalUIContent builds and clears their
        /// fields, so a later call to it recreates them; the voice binding, PPT and character
        /// animation windows are not touched.
        /// </summary>
        internal void ClearEditorUI()
        {
            if (TTSPanel != null)
            {
                Destroy(TTSPanel.Element.gameObject);
                TTSPanel = null;
            }

            if (argbPopPanel != null)
            {
                Destroy(argbPopPanel.Element.gameObject);
                argbPopPanel = null;
            }

            if (hvsPopPanel != null)
            {
                Destroy(hvsPopPanel.Element.gameObject);
                hvsPopPanel = null;
            }

            if (subtitlesPanel != null)
            {
                Destroy(subtitlesPanel.Element.gameObject);
                subtitlesPanel = null;
            }
        }

        /// <summary>
        /// Reads through the global progress bar that getMsgBoxReady creates; that bar is null
        /// until the step has run.
        /// </summary>
        internal PeldaRelEditor.VisionProgressBar ProgressBar => progresBar.ProgressBar;
        public HalfStateProgressBox OutputProgressBox { get => outputProgressBox; }

        public GameObject uiLoadingMask;
        public RectTransform aboutSoftwarePage;
        public GlobalPopupMenuUI PopupMenu;
        MessageBoxWaitting msgWait;
        MessageBoxCustomButtons msgBtns;
        GlobalProgressBar progresBar;
        HalfStateProgressBox outputProgressBox;
        MessageBoxYesNoToggle msgToggle;
        ARGBPopPanel argbPopPanel;
        HVSPopPanel hvsPopPanel;
        FBXImportWindow fBXImportWindow;
        SubtitlesPage subtitlesPanel;

        public TTSPage TTSPanel;

        AboutWindow aboutWindow;
        LattestVersionWindow lattestVersionWindow;
        public NotificationWindow NotificationWindow;
        /// <summary>
        /// Last parsed notice array, written by GetNotificationData and passed to
        /// HandleNotificationData.
        /// </summary>
        AnimizNotificationResponse[] notifications;
        /// <summary>
        /// True after a successful download and parse; it is also the exit condition given to the
        /// notice waiting box.
        /// </summary>
        bool isGetNotificationDone;
        bool isCancelGetNotification;
        PersonalCenterWindow personalCenterWindow;
        PreviewWindow previewWindow;
        PurchaseWindow purchaseWindow;
        EvravelSysInfo systemInfoWindow;
        UpdateWindow updateWindow;
        /// <summary>
        /// Cached update info; null until the first successful download, and both IsNeedUpdate and
        /// the UpdateWindow getter read it.
        /// </summary>
        CheckUpdateResponse updateResponse;
        bool isCancelCheckUpdate;
        bool isNetworkError;
        UserProfilePanel userProfilePanel;

        /// <summary>
        /// Creates each shared dialog only when its field is null and awaits each build in turn, so
        /// a second call does not build duplicates; the popup menu field stores the panel's
        /// ActivedMenu rather than the panel.
        /// </summary>
        IEnumerator getMsgBoxReady()
        {
            if (msgWait == null)
                yield return this.InitGlobalPanel<MessageBoxWaitting>(msgbx => { msgWait = msgbx; });
            if (msgBtns == null)
                yield return this.InitGlobalPanel<MessageBoxCustomButtons>(msgbx => { msgBtns = msgbx; });
            if (progresBar == null)
                yield return this.InitGlobalPanel<GlobalProgressBar>(bar => { progresBar = bar; });
            if (outputProgressBox == null)
                yield return this.InitGlobalPanel<HalfStateProgressBox>(bar => { outputProgressBox = bar; });
            if (msgToggle == null)
                yield return this.InitGlobalPanel<MessageBoxYesNoToggle>(bar => { msgToggle = bar; });
            if (PopupMenu == null)
                yield return this.InitGlobalPanel<GlobalPopupMenu>(bar => { PopupMenu = bar.ActivedMenu; });
        }

        /// <summary>
        /// Parents a new T to the popup canvas, awaits its build, hides it and registers it for the
        /// mask check before handing it to onFinished, so the caller's field stays null until the
        /// build is complete.
        /// </summary>
        IEnumerator InitGlobalPanel<T>(Action<T> onFinished) where T : UGUILayout, new()
        {
            var res = new T();
            res.Parent = entryObject.GlobalPopupCanvas.uiCanvas;
            yield return res.CheckUI();
            res.SetVisible(false);
            entryObject.AddConstPanel(res);
            onFinished(res);
        }

        internal static void MessageBox(string msg)
        {
            // Uses the default title and ends in MessageBoxComfirm with an empty callback, so the
            // user gets a single-button notice.
            MessageBox("通知", msg);
        }

        internal static void MessageBox(string title, string msg)
        {
            MessageBoxComfirm(msg, () => { }, title);
        }

        internal static void MessageBox_YesNoToggle(string text, string toggleText, bool defaultVal, string title, Action<bool, bool> p)
        {
            // The callback's first argument is true when Yes was pressed and false otherwise; the
            // toggle state passes through unchanged. msgToggle exists once getMsgBoxReady has run.
            SetGreyBackgroundActive(true);
            Singleton.msgToggle.MsgBox.Show(text, title, toggleText, defaultVal,
                (b, check) => p(b == MessageBoxButtons.Yes, check)
                );
        }
        public static void MessageBoxYesNo(string msg, Action<bool> callback, string title = "确认?")
        {
            SetGreyBackgroundActive(true);
            Singleton.msgBtns.MsgBox.Show(
                msg, title, MessageBoxButtons.YesNo,
                btns =>
                {
                    // Any button other than Yes, including closing without Yes, reports false.
                    var db = btns == MessageBoxButtons.Yes;
                    callback(db);
                }
            );
        }
        public static void MessageBoxYesNoCancel(string msg, Action<MessageBoxButtons> callback, string title = "确认?")
        {
            SetGreyBackgroundActive(true);
            // The raw button value goes to the caller so it can tell No apart from Cancel.
            Singleton.msgBtns.MsgBox.Show(msg, title, MessageBoxButtons.YesNoCancel, callback);
        }
        public static void MessageBoxComfirm(string msg, Action onComfirm, string title = "通知")
        {
            SetGreyBackgroundActive(true);
            // Only the Yes button is offered, so the callback ignores which button came back.
            Singleton.msgBtns.MsgBox.Show(
                msg, title, MessageBoxButtons.Yes, btns => onComfirm());
        }
        /// <summary>
        /// Shows a confirm box and polls each frame until its callback fires, then yields one more
        /// frame before finishing.
        /// </summary>
        public static IEnumerator MessageBoxWaitComfirm(string msg, string title = "通知")
        {
            bool isComfirm = false;
            MessageBoxComfirm(msg, () =>
            {
                isComfirm = true;
            }, title);
            while (!isComfirm)
                yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }

        public static void MessageBoxWaitting(string msg, Func<bool> exitbox, Action onCancel = null, string title = "请稍后")
        {
            SetGreyBackgroundActive(true);
            // exitbox and onCancel go straight to the waiting box; the network methods below pass
            // their own flag checks and an abort action here.
            Singleton.msgWait.MsgBox.Show(msg, title, exitbox, onCancel);
        }

        /// <summary>
        /// Logs the text by severity through SafeRun, with Exception wrapping the text in a new
        /// Exception, then also draws it in the scene view's message area when the editor is ready
        /// and that view's element exists.
        /// </summary>
        public static void Message(string msg, MessageType type = MessageType.Log)
        {
            Program.SafeRun(() =>
            {
                switch (type)
                {
                    case MessageType.Log:
                        EvravelDebug.Log(msg);
                        break;
                    case MessageType.Warning:
                        EvravelDebug.LogWarning(msg);
                        break;
                    case MessageType.Error:
                        EvravelDebug.LogError(msg);
                        break;
                    case MessageType.Exception:
                        EvravelDebug.Exception(new Exception(msg));
                        break;
                }
            }, "安全运行的时候发生了错误");

            if (!PeldaRelEditor.isEditorReady)
                return;
            if ((PeldaRelEditor.Editor.UI?.mainPanel as SceneViewPanel)?.MessageBoxView?.Element == null)
                return;

            (PeldaRelEditor.Editor.UI.mainPanel as SceneViewPanel).MessageBoxView.DrawTextMessageBox(msg, type);
        }

        /// <summary>
        /// The image variant is drawn in the scene view alone and is not logged; it returns early
        /// while the editor or that view is unavailable.
        /// </summary>
        internal static void Message(string msg, Texture texture, params MessageButtonArgument[] buttons)
        {
            if (!PeldaRelEditor.isEditorReady)
                return;
            if ((PeldaRelEditor.Editor.UI?.mainPanel as SceneViewPanel)?.MessageBoxView?.Element == null)
                return;
            if (PeldaRelEditor.Editor.UI.mainPanel is SceneViewPanel p)
                p?.MessageBoxView?.DrawImageMessageBox(msg, texture, buttons);
        }

        public ARGBPopPanel ARGBPopPanel => argbPopPanel;
        /// <summary>
        /// 获取保存的ARGB面板运行状态
        /// </summary>
        public bool IsARGBPanelRunning => argbPopPanel?.Element && argbPopPanel.Element.gameObject.activeInHierarchy;
        /// <summary>
        /// 在默认转换位置打开ARGB面板
        /// </summary>
        public ARGBPopPanel OpenARGBPopPanel()
        {
            // When no panel exists one is created and its build started; otherwise the existing
            // panel is made visible. The stored panel is returned in both cases.
            if (argbPopPanel == null)
                CreateARGBPanel(uiCanvas);
            else
                argbPopPanel.SetVisible(true);
            return argbPopPanel;
        }
        /// <summary>
        /// 在指定转换位置打开ARGB面板
        /// </summary>
        /// <param name="rect">转换位置</param>
        /// <returns>保存ARGB面板</returns>
        public ARGBPopPanel OpenARGBPopPanel(RectTransform rect)
        {
            if (argbPopPanel == null)
                CreateARGBPanel(uiCanvas);
            else
                argbPopPanel.SetVisible(true);

            // Positions the panel from the target rect's world position and size inside the popup
            // canvas rect; this call follows creation directly.
            argbPopPanel.SetPosition(rect.position, rect.rect, uiCanvas.Rect);

            return argbPopPanel;
        }
        /// <summary>
        /// 关闭ARGB面板
        /// </summary>
        public void CloseARGBPopPanel()
        {
            // IsARGBPanelRunning uses Unity's bool check on Element, so a destroyed element reads
            // as not running and nothing is hidden.
            if (IsARGBPanelRunning)
                argbPopPanel.SetVisible(false);
        }

        /// <summary>
        /// Sets the parent and also adds the panel to the container's elements, registers it for
        /// the mask check and starts the build; the field is assigned first because
        /// RestoreARGBPanel reads argbPopPanel.
        /// </summary>
        private void CreateARGBPanel(UGUILayout container)
        {
            var panel = new ARGBPopPanel("ARGB面板");

            panel.Parent = container;
            container.AddElements(panel);
            entryObject.AddConstPanel(panel);
            argbPopPanel = panel;
            CoroutineProcessor.Begin(RestoreARGBPanel(), $"初始化ARGB面板");
        }

        private IEnumerator RestoreARGBPanel()
        {
            yield return argbPopPanel.CheckUI();
        }

        /// <summary>
        /// 获取保存的HVS面板运行状态
        /// </summary>
        public bool IsHVSPanelRunning => hvsPopPanel?.Element && hvsPopPanel.Element.gameObject.activeInHierarchy;
        /// <summary>
        /// 在默认转换位置打开HVS面板
        /// </summary>
        public HVSPopPanel OpenHVSPopPanel()
        {
            // Same create-or-show logic as the ARGB panel, applied to the HVS panel.
            if (hvsPopPanel == null)
                CreateHVSPanel(uiCanvas);
            else
                hvsPopPanel.SetVisible(true);
            return hvsPopPanel;
        }
        /// <summary>
        /// 在指定转换位置打开HVS面板
        /// </summary>
        /// <param name="rect">转换位置</param>
        /// <returns>保存HVS面板</returns>
        public HVSPopPanel OpenHVSPopPanel(RectTransform rect)
        {
            if (hvsPopPanel == null)
                CreateHVSPanel(uiCanvas);
            else
                hvsPopPanel.SetVisible(true);

            // Placed relative to the target rect inside the popup canvas, as for the ARGB panel.
            hvsPopPanel.SetPosition(rect.position, rect.rect, uiCanvas.Rect);

            return hvsPopPanel;
        }
        /// <summary>
        /// 关闭HVS面板
        /// </summary>
        public void CloseHVSPopPanel()
        {
            if (IsHVSPanelRunning)
                hvsPopPanel.SetVisible(false);
        }

        private void CreateHVSPanel(UGUILayout container)
        {
            var panel = new HVSPopPanel("HVS面板");

            panel.Parent = container;
            container.AddElements(panel);
            entryObject.AddConstPanel(panel);
            hvsPopPanel = panel;
            // hvsPopPanel is assigned before this coroutine starts because RestoreHVSPanel builds
            // the field.
            CoroutineProcessor.Begin(RestoreHVSPanel(), $"初始化HVS面板");
        }

        private IEnumerator RestoreHVSPanel()
        {
            yield return hvsPopPanel.CheckUI();
        }

        public FBXImportWindow FBXImportWindow
        {
            get
            {
                // Lazy creation: the first access builds and registers the window, and every
                // access returns a non-null instance.
                if (fBXImportWindow == null)
                {
                    fBXImportWindow = new FBXImportWindow("FBX Import Window");
                    fBXImportWindow.Parent = uiCanvas;
                    entryObject.AddConstPanel(fBXImportWindow);
                    CoroutineProcessor.Begin(fBXImportWindow.CheckUI(), $"创建导入FBX选项弹窗");
                }
                return fBXImportWindow;
            }
        }

        public void OpenFBXImportWindow()
        {
            // Goes through the getter, so opening or closing first creates the window if needed.
            FBXImportWindow.SetVisible(true);
        }

        public void CloseFBXImportWindow()
        {
            FBXImportWindow.SetVisible(false);
        }

        /// <summary>
        /// 字幕设置面板
        /// </summary>
        public SubtitlesPage SubtitlesPanel => subtitlesPanel;
        /// <summary>
        /// 获取保存的字幕设置面板运行状态
        /// </summary>
        public bool IsSubtitlesPanelRunning => subtitlesPanel?.Element && subtitlesPanel.Element.gameObject.activeInHierarchy;
        /// <summary>
        /// 在默认转换位置打开字幕设置面板
        /// </summary>
        public void OpenSubtitlesWindow()
        {
            // An existing panel is moved to the last sibling so it draws above the other popups on
            // the popup canvas before being shown; the grey mask is raised in both branches.
            if (subtitlesPanel == null)
                CreateSubtitles(uiCanvas);
            else
            {
                subtitlesPanel.Rect.SetAsLastSibling();
                subtitlesPanel.SetVisible(true);
            }
            SetGreyBackgroundActive(true);
        }
        /// <summary>
        /// 关闭字幕设置面板
        /// </summary>
        public void CloseSubtitlesWindow()
        {
            // When hidden, the panel is moved to sibling index 1, just after index 0, where
            // SetGreyBackgroundActive puts the mask.
            if (IsSubtitlesPanelRunning)
            {
                subtitlesPanel.SetVisible(false);
                subtitlesPanel.Rect.SetSiblingIndex(1);
            }
        }

        /// <summary>
        /// Adds the panel to the container's elements, registers it and starts its build; the field
        /// is set first because restoreSubtitlesAsync reads it.
        /// </summary>
        private void CreateSubtitles(UGUILayout container)
        {
            var panel = new SubtitlesPage("字幕面板");

            container.AddElements(panel);
            entryObject.AddConstPanel(panel);
            subtitlesPanel = panel;
            CoroutineProcessor.Begin(restoreSubtitlesAsync(), $"初始化字幕面板");
        }

        private IEnumerator restoreSubtitlesAsync()
        {
            yield return subtitlesPanel.CheckUI();
        }

        /// <summary>
        /// Unity's bool conversion on Element treats a destroyed panel as not running.
        /// </summary>
        public bool IsTTSPanelRunning => TTSPanel?.Element && TTSPanel.Element.gameObject.activeInHierarchy;


        public void OpenTTSWindow()
        {
            // TTS requires a signed-in account; without one the login flow starts and the panel
            // stays closed.
            if (!AccountCenter.IsLogin)
            {
                Login();
                return;
            }

            // The TTS panel is built by InitEditorGlobalUIContent; if that has not run, a message
            // box reports it instead of opening anything.
            if (TTSPanel == null)
            {
                MessageBox("无法使用TTS服务,面板未初始化");
                return;
            }
            TTSPanel.SetVisible(true);
            SetGreyBackgroundActive(true);
        }

        public void CloseTTSWindow()
        {
            if (IsTTSPanelRunning)
                TTSPanel.SetVisible(false);
        }
        IEnumerator restoreTTSPanelAsync()
        {
            yield return TTSPanel.CheckUI();
        }

        internal VoiceBindingPanel VoiceBindingPanel { get; set; }

        private void CreateVoiceBindingPanel()
        {
            // Returns early when the panel already exists, so repeated calls do not build a second
            // one.
            if (VoiceBindingPanel != null)
            {
                return;
            }
            VoiceBindingPanel = new PeldaRel.UI.TTS.VoiceBindingPanel("语音绑定面板");

            VoiceBindingPanel.Parent = uiCanvas;
            entryObject.AddConstPanel(VoiceBindingPanel);

            CoroutineProcessor.Begin(VoiceBindingPanel.CheckUI(), $"创建语音绑定面板");
        }


        /// <summary>
        /// 创建全面角色动画的的单例窗口
        /// </summary>
        static void CreateCharacterAnimationsWindowInstance()
        {
            // Instantiates the prefab on the popup canvas, keeps its CharacterAnimationsWindow in
            // the static singleton and registers it, then runs init_customScripts through SafeRun
            // so an error there is logged with the given text.
            var prefab = ResMgr.Load<GameObject>("GUI/Windows/CharacterAddAnimatePanel");
            var go = Instantiate(prefab, entryObject.GlobalPopupCanvas.uiCanvas.Canvas.transform);
            go.name = "角色动画窗口";

            CharacterAnimationsWindow.singleton = go.RawComponent<CharacterAnimationsWindow>();
            entryObject.AddConstPanel(CharacterAnimationsWindow.singleton);

            Program.SafeRun(CharacterAnimationsWindow.singleton.init_customScripts, "角色动画预览初始化发生了错误");
        }

        /// <summary>
        /// 关于软件菜单面板
        /// </summary>
        public AboutWindow AboutWindow
        {
            get
            {
                // Lazy creation: the first access builds and registers the about window, and later
                // accesses reuse it.
                if (aboutWindow == null)
                {
                    aboutWindow = new AboutWindow();
                    aboutWindow.Parent = uiCanvas;
                    entryObject.AddConstPanel(aboutWindow);
                    CoroutineProcessor.Begin(aboutWindow.CheckUI(), $"创建关于弹窗");
                }
                return aboutWindow;
            }
        }
        /// <summary>
        /// 打开关于软件菜单
        /// </summary>
        public void OpenAboutWindow()
        {
            // The mask goes up before the window shows; closing below hides the window and then
            // lowers the mask directly.
            SetGreyBackgroundActive(true);
            AboutWindow.SetVisible(true);
        }
        /// <summary>
        /// 关闭关于软件菜单
        /// </summary>
        public void CloseAboutWindow()
        {
            AboutWindow.SetVisible(false);
            SetGreyBackgroundActive(false);
        }

        /// <summary>
        /// 软件最新版本面板（在没有软件更新的情况下，点击[关于软件]，打开的界面是软件最新版本界面：已经是最新版了）
        /// </summary>
        public LattestVersionWindow LattestVersionWindow { get => lattestVersionWindow; }

        public void CreateLattestVersionWindow()
        {
            // Builds the window once; later calls do nothing while the field is non-null.
            if (lattestVersionWindow == null)
            {
                lattestVersionWindow = new LattestVersionWindow();
                lattestVersionWindow.Parent = uiCanvas;
                entryObject.AddConstPanel(lattestVersionWindow);
                CoroutineProcessor.Begin(lattestVersionWindow.CheckUI(), $"创建最新版本弹窗");
            }
        }

        /// <summary>
        /// Resets both flags and sends the request, shows a cancellable waiting box, polls each
        /// frame until the request finishes, then stops on cancel or on an HTTP or network error,
        /// or else parses the body into notifications.
        /// </summary>
        IEnumerator GetNotificationData()
        {
            isGetNotificationDone = false;
            isCancelGetNotification = false;
            var url = NetworkMgr.At("https://files.vendor.example/api/notification/api.json");
            UnityWebRequest request = new UnityWebRequest(url);
            request.downloadHandler = new DownloadHandlerBuffer();
            UnityWebRequestAsyncOperation asyncOperation = request.SendWebRequest();
            // Cancelling aborts the request and sets the flag checked after the wait loop.
            Action ac = () => { request.Abort(); isCancelGetNotification = true; };
            MessageBoxWaitting("正在获取公告信息中，请稍后……", () => isGetNotificationDone, ac, "公告");
            while (!asyncOperation.isDone)
                yield return new WaitForEndOfFrame();
            // The box's exit condition, isGetNotificationDone, is still false at this point, so
            // the box is hidden explicitly.
            Singleton.msgWait.SetVisible(false);
            if (isCancelGetNotification)
                yield break;
            if (request.isHttpError || request.isNetworkError)
            {
                MessageBox("网络异常", "无法连接到互联网，获取公告信息失败");
                yield break;
            }
            try
            {
                var data = request.downloadHandler.text;
                // The body is trimmed of surrounding whitespace and mapped to an array of notices.
                notifications = LitJson.JsonMapper.ToObject<AnimizNotificationResponse[]>(data.Trim());
            }
            catch (Exception e)
            {

                // A parse failure is logged and leaves isGetNotificationDone false, so callers
                // skip HandleNotificationData.
                EvravelDebug.LogError("公告数据转换异常\n" + e.Message);
                yield break;

            }
            isGetNotificationDone = true;

        }
        /// <summary>
        /// Walks the notices in order, skips expired ones and, on automatic checks, ones already
        /// recorded or acknowledged; for each notice whose app list contains the matching entry it
        /// creates the window when needed and awaits its Open.
        /// </summary>
        IEnumerator HandleNotificationData(AnimizNotificationResponse[] notifications, bool isManual = false)
        {
            EvravelDebug.Log("有公告等待显示, 稍等哦.");
            string folderPath = System.IO.Path.Combine(Storage.DocumentRoot, "Record\\Notification");
            Storage.EnsureFolder(folderPath);
            bool isFound = false;
            for (int i = 0; i < notifications.Length; i++)
            {
                // expire holds Unix milliseconds; for example expire 0 gives 1970-01-01, which is
                // earlier than now, so that notice is skipped.
                var dt = DateTimeOffset.FromUnixTimeMilliseconds(notifications[i].expire);
                if (dt.DateTime < DateTime.Now)
                    continue;
                // On automatic checks a file named after the notice id with .json in the
                // Record\Notification folder, or the acknowledge flag, counts as already seen.
                if (!isManual && (System.IO.File.Exists(System.IO.Path.Combine(folderPath, notifications[i].id + ".json")) || notifications[i].acknowledge))
                    continue;

                // The break stops at the first matching app entry, so each notice is opened at
                // most once.
                foreach (var item in notifications[i].app)
                {
                    if (string.Equals(item, "visionmoviedirector"))
                    {
                        EvravelDebug.Log("显示公告:" + notifications[i].htmlUrl);
                        CreateNotificationWindow(notifications[i]);
                        yield return NotificationWindow.Open(notifications[i]);
                        isFound = true;
                        break;
                    }
                }
                EvravelDebug.Log("不是此软件的公告：" + notifications[i].htmlUrl);
            }
            // When a manual check opens nothing, the user is told that no notice was found.
            if (isManual && !isFound)
                MessageBox("公告", "暂未检测到有公告哦");

        }
        void CreateNotificationWindow(AnimizNotificationResponse notification)
        {
            // The window is constructed once, with the first notice that needs showing; later
            // notices are handed to its Open call.
            if (NotificationWindow == null)
            {
                NotificationWindow = new NotificationWindow(notification);
                NotificationWindow.Parent = uiCanvas;
                entryObject.AddConstPanel(NotificationWindow);
                CoroutineProcessor.Begin(NotificationWindow.CheckUI(), $"创建公告窗口");
            }

        }
        /// <summary>
        ///个人中心面板
        /// </summary>
        public PersonalCenterWindow PersonalCenterWindow
        {
            get
            {
                // Lazy creation; LogOut destroys this window and clears the field, so the next
                // access builds a new one.
                if (personalCenterWindow == null)
                {
                    personalCenterWindow = new PersonalCenterWindow();
                    personalCenterWindow.Parent = uiCanvas;
                    entryObject.AddConstPanel(personalCenterWindow);
                    CoroutineProcessor.Begin(personalCenterWindow.CheckUI(), $"创建个人中心窗口");
                }
                return personalCenterWindow;
            }
        }

        public void OpenPersonalCenter()
        {
            // Opening goes through the lazy getter, while closing below goes through
            // HomeNavUserProfile.profileBlock rather than this window.
            PersonalCenterWindow.OpenPeronalCenter();
        }

        public void ClosePersonalCenter()
        {
            HomeNavUserProfile.profileBlock.ClosePersonalCenter();
        }

        /// <summary>
        /// 预览窗口
        /// </summary>
        public PreviewWindow PreviewWindow
        {
            get
            {
                // Lazy creation; PreviewAsset reaches the window through this getter.
                if (previewWindow == null)
                {
                    previewWindow = new PreviewWindow();
                    previewWindow.Parent = uiCanvas;
                    entryObject.AddConstPanel(previewWindow);
                    CoroutineProcessor.Begin(previewWindow.CheckUI(), $"创建模板预览弹窗");
                }
                return previewWindow;
            }
        }
        /// <summary>
        /// 购买与账户升级窗口
        /// </summary>
        public PurchaseWindow PurchaseWindow
        {
            get
            {
                // Lazy creation; like the personal centre, LogOut destroys this window and clears
                // the field.
                if (purchaseWindow == null)
                {
                    purchaseWindow = new PurchaseWindow();
                    purchaseWindow.Parent = uiCanvas;
                    entryObject.AddConstPanel(purchaseWindow);
                    CoroutineProcessor.Begin(purchaseWindow.CheckUI(), $"创建购买与账户升级窗口");
                }
                return purchaseWindow;
            }
        }
        /// <summary>
        /// 打开购买与账户升级窗口
        /// </summary>
        public void OpenPurchaseWindow()
        {
            // Opening uses the getter, while closing is handed to HomeNavUserProfile.profileBlock.
            PurchaseWindow.OpenPurchaseWindow();
        }
        /// <summary>
        /// 关闭购买与账户升级窗口
        /// </summary>
        public void ClosePurchaseWindow()
        {
            HomeNavUserProfile.profileBlock.ClosePurchaseWindow();
        }

        /// <summary>
        /// 系统信息窗口
        /// </summary>
        public EvravelSysInfo SystemInfoWindow
        {
            get
            {
                // Lazy creation of the system information window; open and close below also raise
                // and lower the grey mask.
                if (systemInfoWindow == null)
                {
                    systemInfoWindow = new EvravelSysInfo();
                    systemInfoWindow.Parent = uiCanvas;
                    entryObject.AddConstPanel(systemInfoWindow);
                    CoroutineProcessor.Begin(systemInfoWindow.CheckUI(), $"创建系统信息弹窗");
                }
                return systemInfoWindow;
            }
        }
        /// <summary>
        /// 打开系统信息窗口
        /// </summary>
        public void OpenSysInfoWindow()
        {
            SetGreyBackgroundActive(true);
            SystemInfoWindow.SetVisible(true);
        }
        /// <summary>
        /// 关闭系统信息窗口
        /// </summary>
        public void CloseSysInfoWindow()
        {
            SystemInfoWindow.SetVisible(false);
            SetGreyBackgroundActive(false);
        }

        /// <summary>
        /// 软件更新窗口（里面有软件更新内容）
        /// </summary>
        public UpdateWindow UpdateWindow
        {
            get
            {
                // The window receives whatever updateResponse holds on first access and keeps that
                // value, so it should be accessed after the download has finished.
                if (updateWindow == null)
                {
                    updateWindow = new UpdateWindow("Update Window", updateResponse);
                    updateWindow.Parent = uiCanvas;
                    entryObject.AddConstPanel(updateWindow);
                    CoroutineProcessor.Begin(updateWindow.CheckUI(), $"创建软件更新窗口");
                }
                return updateWindow;
            }
        }
        IEnumerator AsyncDowmloadUpdateMsg()
        {
            // Downloads only while nothing is cached. Here the waiting box's exit condition is the
            // cancel flag, and the box is hidden explicitly once the request returns.
            if (updateResponse == null)
            {
                string uri = NetworkMgr.At("https://www.vendor.example/webapis/appupdate/client-latest?app=visionmoviedirector");
                UnityWebRequest webRequest = new UnityWebRequest(uri);
                isCancelCheckUpdate = false;
                isNetworkError = false;
                Action ac = () => { webRequest.Abort(); isCancelCheckUpdate = true; };
                MessageBoxWaitting("正在检查更新，请稍后……", () => isCancelCheckUpdate, ac, "检查更新");
                webRequest.downloadHandler = new DownloadHandlerBuffer();
                // Yielding the send operation suspends until the request completes or is aborted
                // by the cancel action.
                yield return webRequest.SendWebRequest();
                Singleton.msgWait.SetVisible(false);
                if (isCancelCheckUpdate)
                    yield break;
                if (webRequest.isHttpError || webRequest.isNetworkError)
                {
                    // isNetworkError is what CheckUpdatesAsync tests to stop before comparing
                    // versions.
                    isNetworkError = true;
                    MessageBox("网络异常", "无法连接到互联网，检查更新失败");
                    yield break;
                }
                string data = webRequest.downloadHandler.text;
                updateResponse = LitJson.JsonMapper.ToObject<CheckUpdateResponse>(new LitJson.JsonReader(data));
            }
        }

        private bool IsNeedUpdate()
        {
            AM3D.program.ensureProgramVersion();
            if (AM3D.program.App.Version.StartsWith(updateResponse.data.CurrentVersionNumber))
            {
                EvravelDebug.Log("当前版本：" + updateResponse.data.CurrentVersionNumber, "#0F0");
                return false;
            }
            return true;
        }
        public void OpenUpdateWindow()
        {
            // Download and display are two separate coroutines; the second waits until
            // updateResponse is non-null.
            CoroutineProcessor.Begin(AsyncDowmloadUpdateMsg(), "下载版本更新信息");
            CoroutineProcessor.Begin(WaitDownloadUpdateMsgFinish(), "等待下载更新信息完成");
        }
        public void CloseUpateWindow()
        {
            // Uses the same version comparison to decide whether the update window or the
            // latest-version window is the one open.
            if (IsNeedUpdate())
            {
                updateWindow.CloseWindow();
            }
            else lattestVersionWindow.Close();
        }

        IEnumerator WaitDownloadUpdateMsgFinish()
        {
            // Polls once per frame until a response is cached. The latest-version window is
            // created by InitializedGlobalUIContent, so that must have run before this reaches its
            // else branch.
            while (updateResponse == null)
                yield return new WaitForEndOfFrame();
            if (IsNeedUpdate())
            {
                UpdateWindow.OpenWindow();
            }
            else
            {
                lattestVersionWindow.Open();
            }
        }

        /// <summary>
        /// 获取用户信息面板
        /// </summary>
        internal UserProfilePanel UserProfilePanel
        {
            get
            {
                // Lazy creation; LogOut also destroys this panel and clears the field.
                if (userProfilePanel == null)
                {
                    userProfilePanel = new UserProfilePanel("用户信息面板");
                    userProfilePanel.Parent = uiCanvas;
                    entryObject.AddConstPanel(userProfilePanel);
                    CoroutineProcessor.Begin(userProfilePanel.CheckUI(), $"创建用户信息面板");
                }
                return userProfilePanel;
            }
        }

        /// <summary>
        /// Component on the root GameObject that holds the GlobalCanvas instance, the topmost
        /// canvas, the mask image and the lists of registered panels; its Update lowers the mask
        /// when nothing it tracks is showing.
        /// </summary>
        class behaviour : UnityEngine.EventSystems.UIBehaviour
        {
            public GlobalCanvas GlobalPopupCanvas;

            internal UGUICanvas TopmostCanvas;

            /// <summary>
            /// Registered framework panels, kept free of duplicates by AddConstPanel.
            /// </summary>
            List<UGUIElement> panels = new List<UGUIElement>();

            internal Image Background;

            /// <summary>
            /// Registered Unity components such as the character animation window, added without a
            /// duplicate check.
            /// </summary>
            List<Behaviour> otherbehaviours = new List<Behaviour>();

            void Update()
            {
                // The check runs once genGlobalMask has assigned Background.
                if (Background?.gameObject)
                    CheckGreyMaskShouldDisable();
            }

            /// <summary>
            /// Leaves the mask up while any registered panel, component or shared message box is
            /// active. Example: after the about window is hidden with no dialog open, the next
            /// frame finds nothing active and the mask is disabled.
            /// </summary>
            private void CheckGreyMaskShouldDisable()
            {
                if (Background.gameObject.activeInHierarchy)
                {
                    foreach (var widg in panels)
                        if (widg.Element && widg.Element.gameObject.activeInHierarchy)
                            return;
                    foreach (var behaviour in otherbehaviours)
                        if (!(behaviour is null) && behaviour.gameObject.activeInHierarchy)
                            return;

                    // The shared dialogs are tested by name as well, each with a null-conditional,
                    // since their fields can still be null.
                    if (Singleton.msgBtns?.Element && Singleton.msgBtns.Element.gameObject.activeInHierarchy)
                        return;
                    if (Singleton.msgToggle?.Element && Singleton.msgToggle.Element.gameObject.activeInHierarchy)
                        return;
                    if (Singleton.msgWait?.Element && Singleton.msgWait.Element.gameObject.activeInHierarchy)
                        return;
                    // Reached when none of the checks above found anything active.
                    SetGreyBackgroundActive(false);
                    EvravelDebug.Tips("关闭遮罩");
                }
            }

            internal void AddConstPanel(Behaviour element)
            {
                otherbehaviours.Add(element);
            }
            internal void AddConstPanel(UGUIElement element)
            {
                // The Contains check makes repeated registration of the same panel harmless.
                if(!panels.Contains(element))
                    panels.Add(element);
            }
            /// <summary>
            /// Removing a panel stops it from keeping the grey mask up.
            /// </summary>
            internal void RemoveConstPanel(UGUIElement element)
            {
                if (panels.Contains(element))
                    panels.Remove(element);
            }
        }

    }
}

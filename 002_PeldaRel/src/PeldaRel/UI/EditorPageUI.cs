/*
 * Builds the editor's main page. Init clears the shared asset table and creates one canvas holding
 * three groups: editor view, popups and system UI. It then queues coroutine steps into a
 * construction job, which BuildUI passes to UIMgr.Processing. The steps are queued in this order:
 * raise the frame rate, check the editor instance, set up the global UI, check every element,
 * restyle the title bar, finish editor init, then restore the frame rate and replace the canvas
 * raycaster. A static name-to-asset table lets code store and fetch custom assets until Init or
 * UnloadUI clears it.
 */
using System.Collections;
using System.Collections.Generic;
using QualaDex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Instance;
using PeldaRel.UI.EditorUI;
using LayoutOption = UnityGUIFramework.Core.UGUILayoutOptions;

namespace PeldaRel.UI {
    class EditorPageUI : UIPage {

        /// <summary>
        /// Static, so every instance shares it; keyed by custom name and emptied in both Init and
        /// UnloadUI.
        /// </summary>
        private static Dictionary<string, UnityEngine.Object> editorAssets = new Dictionary<string, UnityEngine.Object>();

        private UIConstructionJob constructionJob;

        /// <summary>
        /// Holds the frame rate captured by RunPresetProgram so that RunProgressFinished can put it
        /// back; it is 0 until then.
        /// </summary>
        private int appframeSet = 0;

        private UGUICanvas mainWind;
        private UGUIGroup editorUI, popWindow, topMostWindow;
        private EditorTitlebarUI titleBar;
        private FloatingToolBar floatingToolBar;

        private const int spacing = 5;

        //==================     Public Method  ==================
        public static bool containsCustomAsset(string assetName) {
            return editorAssets.ContainsKey(assetName);
        }

        public static T getCustomAsset<T>(string customName) where T : UnityEngine.Object {
            // An unknown name returns null, and so does an asset stored under another type,
            // because of the as cast.
            if (!editorAssets.ContainsKey(customName)) return null;
            var ret = editorAssets[customName] as T;
            return ret;
        }

        public static void addCustomAsset<T>(T asset, string customName) where T : UnityEngine.Object {
            // Adding the name first and then assigning it means a repeated name replaces the
            // earlier asset instead of throwing.
            if (!editorAssets.ContainsKey(customName)) { editorAssets.Add(customName, null); }
            editorAssets[customName] = asset;
        }

        //==================      UIPage        ==================
        internal override void Init() {
            editorAssets.Clear();
            InitialComponents();

            // The iterator methods below run none of their code when called here, only when the
            // job is processed. That is why AfterCheckUISystem can safely read titleBar, which
            // InitialComponents has just set.
            constructionJob = new UIConstructionJob();
            constructionJob.GroupName = "初始化主页界面";
            constructionJob.AddStep("前置准备", RunPresetProgram());
            constructionJob.AddStep("初始化编辑器", PrepareEditorComponents());
            constructionJob.AddStep("初始化编辑器全局UI", GlobalCanvas.InitEditorGlobalUIContent());
            constructionJob.AddStep("初始化编辑器页面", CheckUISystem());
            constructionJob.AddStep("初始化编辑器页面", AfterCheckUISystem());
            constructionJob.AddStep("初始化完成", PeldaRelEditor.OnEditorInitFinished());
            constructionJob.AddStep("结束设置", RunProgressFinished());
        }

        internal override void BuildUI() {

            UIMgr.Processing(constructionJob);
        }

        private IEnumerator PrepareEditorComponents() {
            yield return null;
            yield return PeldaRelEditor.CheckEditorInstance();
        }

        private IEnumerator AfterCheckUISystem() {
            // An alpha of 0 leaves the title bar's Image in place while it draws nothing visible.
            var image = titleBar.Element.RawComponent<Image>();
            image.color = new Color(1f, 1f, 1f, 0f);
            image.RawComponent<VmdWindowDragMove>();
            yield return new WaitForEndOfFrame();
        }

        private IEnumerator CheckUISystem() {
            yield return new WaitForEndOfFrame();

            // The count is read once before the loop, so elements added while the checks run are
            // not visited.
            int natvieUiLength = Elements.Count;
            for (int i = 0; i < natvieUiLength; i++) { yield return Elements[i].CheckUI(); }

            mainWind.Element.transform.EnsureTransformScale();
        }

        internal override void UnloadUI() {
            editorAssets.Clear();
        }

        private IEnumerator RunProgressFinished() {
            // Puts back the rate saved by RunPresetProgram, ending the higher rate that was used
            // during construction.
            Application.targetFrameRate = appframeSet;
            var gf = mainWind.Canvas.RawComponent<GraphicRaycaster>();
            // The stock GraphicRaycaster is removed at once, before GraphicRaycasterBugFixedByHm
            // is requested on the same canvas.
            if (gf != null) { Object.DestroyImmediate(gf); }

            mainWind.Canvas.RawComponent<GraphicRaycasterBugFixedByHm>();
            yield return null;
        }

        private IEnumerator RunPresetProgram() {
            // The current rate is saved first; the raised rate is applied only after one yielded
            // frame.
            appframeSet = Application.targetFrameRate;
            yield return null;
            Application.targetFrameRate = PeldaRelProgram.MaxFrameRate;
        }

        internal FloatingToolBar FloatingToolBar {
            get { return floatingToolBar; }
        }
        //==================    Inner Method     ==================
        /// <summary>
        /// initialize components 初始化主界面组件
        /// </summary>
        private void InitialComponents() {
            mainWind = new UGUICanvas(1);
            editorUI = new UGUIGroup(mainWind, "Editor UI");
            popWindow = new UGUIGroup(mainWind, "Popup Window");
            topMostWindow = new UGUIGroup(mainWind, "System UI");
            // The groups are added to the canvas in editor, popup and system order.
            mainWind.AddElements(editorUI, popWindow, topMostWindow);
            AddElements(mainWind);
            //构造主编辑器界面 Construct the main editor view
            ConstructEditorUI(editorUI);
            ConstructPopupWindow(popWindow);
            ConstructTopMostWindow(topMostWindow);

        }

        /// <summary>
        /// Construct editor UI
        /// </summary>
        /// <param name="container"></param>
        private void ConstructEditorUI(UGUIGroup container) {

            var titlebar = new EditorTitlebarUI("TitleBar", LayoutOption.Height(38, UGUILayoutOption.Align.Top));
            var navBar = new EditorNavigationBar("Navigation Bar", LayoutOption.Height(34, 38));
            // A top padding of 38 + 49 = 87 leaves room above the main view; 38 matches the title
            // bar's height.
            var editorUI = new MainEditorUI("EditorUI", LayoutOption.Padding(0, 0, 38 + 49, 0));
            titleBar = titlebar;
            container.AddElements(titlebar, navBar, editorUI);
        }

        private void ConstructPopupWindow(UGUIGroup container) {
            container.AddElements(new LoadCSharpUsage());
            floatingToolBar = new FloatingToolBar("Floating Tool Bar");
            container.AddElements(floatingToolBar);
        }

        /// <summary>
        /// The system group stays empty here, but InitialComponents still creates it and adds it to
        /// the canvas.
        /// </summary>
        private void ConstructTopMostWindow(UGUIGroup container) {
        }
    }
}

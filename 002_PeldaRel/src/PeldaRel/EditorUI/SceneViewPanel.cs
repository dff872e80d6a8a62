/*
 * Assembles the editor's scene-view panel from the camera view, a bottom bar with time and
 * playback buttons, a second bottom bar with focus, resolution and screenshot controls, a message
 * box, and a right toolbar with point previews. The constructor only creates and nests the
 * layouts. AfterCheckUI then fetches a CanvasGroup for each top-level part, and SetVisible relies
 * on those groups. Screenshot data passes through the jpgBytes and filePath fields, which
 * TakeSnap, SaveSnap, SetSnapToCover and CaptureSceneView all share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

using UnityGUIFramework.Core;

using PeldaRel.UI;
using PeldaRel.UI.EditorUI;

using Debug = UnityEngine.Debug;

namespace PeldaRel.EditorUI {

    //工作部分：
    class SceneViewPanel : EditorPanel {
        // 视图部分：视图部分是一个数量不固定的UI容器。内部包含了编辑器视图画面，同时可以挂载一系列的UI。由于其存在形态非固定，因此其不作为属性存在
        #region ViewPart
        EditorSceneView viewPort;
        UGUILayout buttonView;
        UGUILayout dropdownView;
        UGUILayout rightToolBarView;
        public MessageBoxView MessageBoxView;
        #endregion
        // 时间块
        PlayerTimeBlock timeBlock;
        PlayerButtonBlock buttonBlock;
        PlayerResolutionDropdown resolutionDropdown;
        PlayerButton focusButton;
        PlayerButton snapButton;
        RightToolBar rightToolBar;
        CanvasGroup viewGroup;
        CanvasGroup functionBlock;
        CanvasGroup dropdownGroup;
        CanvasGroup messageBoxGroup;
        CanvasGroup rightToolBarGroup;
        PointPreviewPanel pointPreviewPanel;

        private byte[] jpgBytes;
        private string filePath;
        public SceneViewPanel(string name, UGUILayoutOption layoutControl) : base(name, layoutControl) {
            // 所有的子控件都由Panel的初始化方法来进行初始化
            viewPort = new EditorSceneView();
            // buttonView and dropdownView get identical bottom-anchored height options;
            // dropdownView additionally lays its children out horizontally, centred, with 5
            // spacing.
            buttonView = new UGUILayout("EditorFunctions",
                UGUILayoutOptions.Height(26, anchor: UGUILayoutOption.Align.Bottom, 15, 15, -15) // 底部定高
                );
            dropdownView = new UGUILayout("Dropdown View",
                UGUILayoutOptions.Height(26, anchor: UGUILayoutOption.Align.Bottom, 15, 15, -15), // 底部定高
                UGUILayoutOptions.AutoLayoutHorizon(5, AutoLayoutAlign.Center)
                );
            MessageBoxView = new MessageBoxView("Message Box View",
                UGUILayoutOptions.Width(147, anchor: UGUILayoutOption.Align.CenterRight, 30, -60, 60));

            rightToolBarView = new UGUILayout("Right Tool Bar View", UGUILayoutOptions.Width(203, anchor: UGUILayoutOption.Align.CenterRight, 30, -16, 56),
                UGUILayoutOptions.MaskGraphic());
            // 第二步，将这些控件加入控制内容之内
            AddElements(viewPort, buttonView, dropdownView, MessageBoxView, rightToolBarView); // 初始化的布局

            timeBlock = new PlayerTimeBlock();
            buttonBlock = new PlayerButtonBlock();

            buttonView.AddElements(timeBlock, buttonBlock); // 初始化的剩余布局

            var resolutionList = new System.Collections.Generic.List<string>() { "Auto", "450P", "720P", "1080P", "2.5K", "4K" };
            resolutionDropdown = new PlayerResolutionDropdown(
                "分辨率", resolutionList, "视频分辨率",
                UGUILayoutOptions.Size(75, 26, UGUILayoutOption.Align.Center, 0, 0), UGUILayoutOptions.AutoLayoutElement());
            focusButton = new PlayerButton(
                "聚焦", "SceneView_Focus", "聚焦对象",
                () => { ViewTool_UserKeys.SendFocus(); }, UGUILayoutOptions.AutoLayoutElement());
            snapButton = new PlayerButton(
                "截图", "SceneView_Snap", "截图",
                () => { TakeSnap(); }, UGUILayoutOptions.AutoLayoutElement());
            dropdownView.AddElements(focusButton, resolutionDropdown, snapButton);
            rightToolBar = new RightToolBar("Right Tool Bar");
            pointPreviewPanel = new PointPreviewPanel("Point Preview Panel");
            rightToolBarView.AddElements(rightToolBar, pointPreviewPanel);
        }

        /// <summary>
        /// Each top-level element gets its CanvasGroup here; until this coroutine has run the group
        /// fields are null and SetVisible cannot be called.
        /// </summary>
        protected override IEnumerator AfterCheckUI() {
            // 在所有的界面都初始化完毕之后，自动执行该协程
            viewGroup = viewPort.Element.RawComponent<CanvasGroup>();
            functionBlock = buttonView.Element.RawComponent<CanvasGroup>();
            dropdownGroup = dropdownView.Element.RawComponent<CanvasGroup>();
            messageBoxGroup = MessageBoxView.Element.RawComponent<CanvasGroup>();
            rightToolBarGroup = rightToolBarView.Element.RawComponent<CanvasGroup>();
            yield break;
        }

        #region 操作

        /// <summary>
        /// 设置显示
        /// </summary>
        /// <param name="v"></param>
        public override void SetVisible(bool v) {
            // Hiding only zeroes alpha and interactable on the five groups; the objects stay
            // active and keep their layout.
            viewGroup.alpha = v ? 1 : 0;
            functionBlock.alpha = v ? 1 : 0;
            dropdownGroup.alpha = v ? 1 : 0;
            messageBoxGroup.alpha = v ? 1 : 0;
            rightToolBarGroup.alpha = v ? 1 : 0;

            viewGroup.interactable = v;
            functionBlock.interactable = v;
            dropdownGroup.interactable = v;
            messageBoxGroup.interactable = v;
            rightToolBarGroup.interactable = v;
        }

        /// <summary>
        /// Keeps the encoded JPEG so the message buttons can use it later; they write whatever
        /// jpgBytes holds at the time they are clicked.
        /// </summary>
        public void TakeSnap() {
            Texture2D tex2d = PeldaRelEditor.Editor.CameraModule.TakeSnap();
            jpgBytes = tex2d.EncodeToJPG();
            GlobalCanvas.Message("截图完毕!!",
                tex2d,
                new MessageButtonArgument("保存截图", SaveSnap),
                new MessageButtonArgument("设为封面", SetSnapToCover));
        }

        private void SaveSnap() {
            // The screenshot folder is created on first use.
            var path = System.IO.Path.Combine(Storage.DocumentRoot, "Temp", "Screenshot");
            if (!System.IO.Directory.Exists(path)) {
                System.IO.Directory.CreateDirectory(path);
            }
            // The name has second precision, so two saves within the same second target the same
            // file, and WriteAllBytes overwrites it.
            filePath = System.IO.Path.Combine(path, $"{DateTime.Now:yyyy-MM-dd HH-mm-ss}.jpg");

            System.IO.File.WriteAllBytes(filePath, jpgBytes);

            GlobalCanvas.MessageBox("保存截图", $"截图已保存至{filePath}");
        }

        private void SetSnapToCover() {
            // SaveSnap sets filePath, which the cover button then loads; the log message shows the
            // file name without its extension.
            SaveSnap();
            PeldaRelEditor.Editor.ExportEditor.Exportpage.coverButton.view.SetImage(filePath);
            string imgName = System.IO.Path.GetFileNameWithoutExtension(filePath);
            GlobalCanvas.Message($"已设置“{imgName}”作为封面", MessageType.Log);
        }

        //下面两个函数比较特殊，为导出fbx时候，截取场景视图的点和点预览的图
        internal void CaptureSceneView(string name) {
            // Also replaces the jpgBytes and filePath used by the snap buttons.
            Texture2D tex2d = PeldaRelEditor.Editor.CameraModule.TakeSnap();
            jpgBytes = tex2d.EncodeToJPG();

            // Unlike SaveSnap, this does not create the Thumbnail folder; a write error, such as a
            // missing folder, is logged rather than thrown.
            string snapShotPath = System.IO.Path.Combine(Storage.Temp, "Thumbnail");
            filePath = System.IO.Path.Combine(snapShotPath, name);
            try {
                System.IO.File.WriteAllBytes(filePath, jpgBytes);
            } catch (Exception e) {
                EvravelDebug.LogError($"截取场景视图异常，异常信息如下：\n{e}");
            }
        }

        internal void SetPointPreviewScrollView(bool isActive, Dictionary<Transform, RenderTexture> textures) {
            // Redraws the previews before showing or hiding the panel.
            pointPreviewPanel.Draw(textures);
            pointPreviewPanel.SetVisible(isActive);
        }

        internal void RefreshPointPreviewScrollView(Dictionary<Transform, RenderTexture> textures) {
            // Redraws the previews without changing their visibility.
            pointPreviewPanel.Draw(textures);
        }

        #endregion
    }
}

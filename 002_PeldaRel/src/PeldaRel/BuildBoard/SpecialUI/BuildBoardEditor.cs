/*
 * The main part of the whiteboard editor, a ConstructionEditor that edits the stages of the
 * Current board controller. It offers four resource categories and sends imported cloud assets
 * into image or video stages by category id. It also checks local files before adding them. On
 * activation it shows an edit tip, shows the panel, blocks the view tools and moves the view
 * target in front of the board. The tip's finish callback closes the module and returns to the
 * scene editor.
 */
using Evravel.AnimizRest;

using System.Collections;
using System.Collections.Generic;
using System.IO;

using TriLibCore.SFB;

using UnityEngine;

using PeldaRel.Datas;
using PeldaRel.FIleBrowser;
using PeldaRel.Module;
using PeldaRel.ResourceLoader;

namespace PeldaRel.BuildBoard.SpecialUI
{
    //白板编辑器
    partial class BuildBoardEditor : ConstructionEditor
    {
        //目前写死四个。
        internal const string PPTAssetID = "ppt";
        #region 页面加载方案
        /// <summary>
        /// A shared helper, also used by the import part to report video-loading progress.
        /// </summary>
        private static void progress(string title, string msg, float progress)
        {
            PeldaRelEditor.Editor.Utility.DisplayProgressBar(title, msg, progress);
        }

        #endregion

        /// <summary>
        /// Must be set before the editor is activated, because OnActiveEditor and
        /// OnClickDeactiveActor both use it directly.
        /// </summary>
        internal BuildBoardController Current;

        /// <summary>
        /// 开启此编辑器后禁止场景做任何操作。
        /// </summary>
        private EditorDecision lastBlockReason;
        
        protected override int B { get { return BuildBoardEditorPanel.PANEL_HEIGHT; } }

        public BuildBoardEditor()
        {
            // The block reason is built once here and passed to the view tools on each activation.
            AllowHitestSelect = false;
            //锁定镜头操作
            lastBlockReason = new EditorDecision { value = true, reasions = new List<string> { "白板编辑器启用中" } };
        }

        /// <summary>
        /// The "远景" category has AllowImport set to false, and the slide category uses PPTAssetID.
        /// </summary>
        protected override IEnumerable<mResources> GetAssets()
        {
            return new mResources[]
            {
                new AmzAssset()
                {
                    Name = "图像",
                    Icon = "image",
                    AssetID = "image",
                    type = EvravelAssetType.Image,
                    BestFitScale = true
                },
                new AmzAssset()
                {
                    Name = "远景",
                    AssetID = "board_ground",
                    Icon = "board_ground",
                    AssetTypeCode = "p05cim0kg3",
                    AllowImport = false
                },
                new AmzAssset()
                {
                    Name = "视频",
                    AssetID = "board_video",
                    Icon = "board_video",
                    AssetTypeCode = "af3dkb11qv"
                },
                new AmzAssset()
                {
                    AssetID = PPTAssetID,
                    Name = "幻灯片",
                    Icon = "image",
                }
            };
        }
        private void AddVideoStage(AnimizAssetInfo asset, string file)
        {
            AddVideoStage("云:" + asset.name, file);
        }

        private void AddVideoStage(string assetName, string file)
        {
            InsertVideo(assetName, file, 9999);
        }

        /// <summary>
        /// The category comes from the resource panel's currently selected resources.
        /// </summary>
        public override void ImportAsset(AnimizAssetInfo asset, string preservefile, bool hittest = false)
        {
            var ed = PeldaRelEditor.Editor;
            var uipanel = ed.UI.ResourcePanel;
            var cid = uipanel.CurrentResources.AssetID;

            ImportAssetWithAssetID(asset, cid, preservefile, hittest);
        }

        /// <summary>
        /// "image" makes an image stage. "board_ground" and "board_video" both make video stages,
        /// appended at index 9999. Any other id, "ppt" included, only logs an error.
        /// </summary>
        public override void ImportAssetWithAssetID(AnimizAssetInfo asset, string cid, string preservefile, bool hittest = false)
        {
            switch (cid)
            {
                case ("image"):
                    {
                        AddImageStage(asset, preservefile);
                        break;
                    }
                case ("board_ground"):
                case ("board_video"):
                    {
                        AddVideoStage(asset, preservefile);
                        break;
                    }
                default:
                    {
                        EvravelDebug.LogError(cid + " not a known type.");
                        break;
                    }
            }
        }

        /// <summary>
        /// 在白板编辑器中，插入媒体内容。
        /// </summary>
        /// <param name="file">媒体文件路径</param>
        public void InsertMediaFileToCurrent(string file)
        {
            // Unlike InsertMediaFileToCurrentWithIndex, images here go through AddImageStage,
            // which appends without renumbering. Videos still go through InsertVideo at index
            // 9999.
            if (string.IsNullOrEmpty(file))
            {
                UI.GlobalCanvas.MessageBox("未选择文件");
                return;
            }

            if (!File.Exists(file))
            {
                UI.GlobalCanvas.MessageBox("无法访问:" + file);
                return;
            }

            var ext = Path.GetExtension(file);

            var file_name = Path.GetFileNameWithoutExtension(file);
            switch (ext.ToLower())
            {
                case (".png"):
                case (".jpg"):
                case (".jpeg"):
                    {
                        AddImageStage(file_name, file);
                        break;
                    }
                case (".mp4"):
                case (".m4v"):
                case (".avi"):
                case (".flv"):
                    {
                        AddVideoStage(file_name, file);
                        break;
                    }
                default:
                    UI.GlobalCanvas.MessageBox("不支持的文件格式:" + ext);
                    break;
            }

        }

        internal void OnClickDeactiveActor()
        {
            EvravelDebug.Log("关闭白板编辑器", "#0f0");
            // SafeRun stops an error in AutoTestDuration from cutting the close short. After it,
            // the module is turned off, the scene editor takes over, and the panel is hidden.
            Program.SafeRun(Current.AutoTestDuration, "安全运行的时候发生了错误");
            var editor = PeldaRelEditor.Editor;
            var boardModule = editor.BuildBoard;
            boardModule.SetModuleActive(false);
            editor.ActiveEditor(PeldaRelEditor.Editor.SceneEditor);
            editor.UI.BuildBoardEditorPanel.SetVisible(false);
        }

        internal override void OnActiveEditor()
        {
            // 这里使用硬编码主题色
            var uicolor = "#FF5E04";
            // The base activation runs first. The tip's finish handler is OnClickDeactiveActor.
            base.OnActiveEditor();

            var tip = "编辑提示: 从" + VisionHelper.u_color("本地或者云端", uicolor) + "导入" + VisionHelper.u_color("图像或者视频", uicolor) + ", 使内容在白板中显示, 点击完成结束";
            PeldaRelEditor.Editor.NavigationBar.ShowEditTip(tip, true, OnClickDeactiveActor);
            PeldaRelEditor.Editor.UI.BuildBoardEditorPanel.SetVisible(true);
            ViewController.SetBlockViewTools(lastBlockReason);

            this.SetFrontOfEditorViewOfWhiteBoard();
        }

        internal override void OnDeactiveEditor()
        {
            base.OnDeactiveEditor();
            PeldaRelEditor.Editor.NavigationBar.HideEditTip();
            // Passing null lifts the block set during activation.
            ViewController.SetBlockViewTools(null);
        }

        internal void Delete(BoardStage stage)
        {
            Current.DeleteStage(stage);
        }

        public void ChangeImageFileFor(BoardStage stage)
        {
            // Only BoardImage media can be replaced. Any error from ReloadFrom is shown in a
            // message box.
            var bImg = stage.Media as Datas.BoardImage;
            if (bImg != null)
            {
                FileBrowserUtil.OpenImageFile(file =>
                {
                    try
                    {
                        bImg.ReloadFrom(file);
                    }
                    catch (System.Exception e)
                    {
                        UI.GlobalCanvas.MessageBox("替换图像文件发生了错误：" + e.Message);
                    }
                });

                return;
            }

            UI.GlobalCanvas.MessageBox("仅仅图片内容才能使用图片替换功能");
        }

        internal void DrawProperties(BoardStage stage)
        {
            EvravelDebug.TipsError("刷新属性显示");

            // Each call replaces the drawer's provider with a new one built for this stage.
            PeldaRelEditor.Editor.PropertiesDrawer.Provider = new BoardStageProperties(this, stage);
        }

        private void SetFrontOfEditorViewOfWhiteBoard()
        {
            BuildBoardController ctrl = this.Current;

            // Finds the distance at which the camera's vertical view just fits the board: distance
            // = (height/2)/tan(fov/2). A 2 m board with a 60° view gives 1/0.577, about 1.73 m.
            var bounds = ctrl.CalculateBounds(0.1f);
            // 最好的编辑视角是OTS. 然后视野能够刚刚好地包含进白板的高度
            var height = bounds.size.y;
            var theta = Mathf.Tan((PeldaRelEditor.Editor.CameraModule.EditorCamera.fieldOfView * Mathf.Deg2Rad) / 2);
            var distance = (height / 2) / theta;

            var forward = ctrl.transform.forward;

            var viewpoint = ViewController.TargetTransform;

            // The view target is placed that far along the board's forward axis from its center,
            // then turned to look back at the center.
            viewpoint.position = (forward.normalized * distance * 1) + bounds.center;

            viewpoint.LookAt(bounds.center);
        }
    }
}

/*
 * Builds an export dialog that renders the edited project to video: a cover picker, a save path,
 * and toggle groups for format, frame rate and resolution, laid out as a head, a scrolling middle
 * and a tail holding the export button. The constructor only records the page's own layout options
 * and builds the child tree, and checkMe later creates the backing ExportPageUI object and applies
 * those options. Choosing a format rewrites the save path's extension. GetVideoConfig reads the
 * three toggle groups and the path to produce a VideoOutputConfig. Toggles above the free tier are
 * gated through GetLevel against the account's level.
 */
using System.Collections;
using System.IO;
using QualaDex.Serializable;
using RenderHeads.Media.AVProMovieCapture;
using UnityEngine;
using UnityGUIFramework.Core;
using PeldaRel.Common;
using PeldaRel.FIleBrowser;
using PeldaRel.UI.EvravelEditor;
using PeldaRel.UI.EvravelEditor.Export;

namespace PeldaRel.UI
{
    public class ExportPage : UGUILayout
    {
        /// <summary>
        /// Options passed to the constructor are held here because no Element exists yet; checkMe
        /// applies them once it has created one.
        /// </summary>
        private UGUILayoutOption[] customOptions;

        public string CoverImagePath {get;set;}
        
        private ExportPageUI exportPageUI;

        /// <summary>
        /// Color table read once at construction; entries are looked up by key, as for the window
        /// background below.
        /// </summary>
        private ColorProfile colors = AM3D.program.App.Setting.Get<ColorProfile>();

        /// <summary>
        /// Set in CreateMain. exportPreview holds the save path that SetSavePath,
        /// OnChangeVideoFormat and GetVideoConfig read and write.
        /// </summary>
        internal ExportPreview exportPreview;
        internal ExportCoverButton coverButton;
        internal ExportCoverSuggestion coverSuggestion;
        /// <summary>
        /// Each tab's SelectData is an int: a VideoFormat value, a frame rate in frames per second,
        /// or an ExportResolution value. GetVideoConfig casts each back to its type.
        /// </summary>
        private CheckToggleGroupTab videoFormatTab;
        private CheckToggleGroupTab videoFrameRateTab;
        private CheckToggleGroupTab videoResolutionTab;


        /// <summary>
        /// Fixes the page at 580 by 746, centred, with two backgrounds and a mask. AddGUI only
        /// stores these options, so they take effect when checkMe runs, not here.
        /// </summary>
        public ExportPage(string name)
        {
            this.name = name;
            AddGUI(UGUILayoutOptions.Size(580,746,UGUILayoutOption.Align.CenterAlign),
                   UGUILayoutOptions.Background(colors["主窗体背景色2"], "main_view_background"),
                   UGUILayoutOptions.MaskGraphic(),
                   UGUILayoutOptions.Background(new Color(0f,0f,0f,0.3f),"rectangle_r8_frame")
            );
            Init();
        }        
        
        /// <summary>
        /// Waits for the end of the frame. On a pass with no Element it creates a RectTransform
        /// GameObject and parents it under the parent's element if there is one; otherwise the
        /// holder is left without a parent. It then attaches ExportPageUI, makes it this page's
        /// Element, initializes it, and only after that applies the stored options.
        /// </summary>
        protected override IEnumerator checkMe()
        {
            yield return new WaitForEndOfFrame();
            if (!Element)
            {
                var holder = new GameObject(name).AddComponent<RectTransform>();
                var holderParent = Parent?.Element?.transform;
                if (holderParent)
                {
                    holder.SetParent(holderParent);
                }
                exportPageUI = holder.gameObject.AddComponent<ExportPageUI>();
                Element = exportPageUI;
                exportPageUI.Initialize(this);

                if (customOptions != null)
                {
                    foreach (var o in customOptions)
                    {
                        o.Apply(this);
                    }
                }
            }
        }
        private void AddGUI(params UGUILayoutOption[] opts)
        {
            customOptions = opts;
        }
        private void Init()
        {
            InitialComponents();
        }
        
        private void InitialComponents()
        {
            // This page holds content, which stacks head, the scroll view main and tail. main
            // holds a masked viewport whose innerContent lays the list rows out vertically with 30
            // spacing.
            var content = new UGUILayout("content",
                UGUILayoutOptions.Padding(30,30,30,40)
            );

            var head = new UGUILayout("head",
                UGUILayoutOptions.Height(36,UGUILayoutOption.Align.TopAlign,solo:true)
            );
          
            // The 66 top and 72 bottom padding equal the head's 36 and the tail's 42 heights plus
            // 30 each.
            var main = new ExportMainScrollView("main",
                UGUILayoutOptions.Padding(0,0,66,72),
                UGUILayoutOptions.Background(new Color(1, 1, 1, 0), "main_view_background")
            );
            var viewport = new UGUILayout("viewport",
                UGUILayoutOptions.Padding(0),
                UGUILayoutOptions.MaskGraphic()
            );
            var innerContent = new UGUILayout("content",
                UGUILayoutOptions.Padding(0),
                UGUILayoutOptions.AutoLayoutVertical(30)
            );

            var tail = new UGUILayout("tail",
                UGUILayoutOptions.Height(42,UGUILayoutOption.Align.BottomAlign,solo:true)
            );

            AddElements(content);
            content.AddElements(head,main,tail);
            
            main.AddElements(viewport);
            viewport.AddElements(innerContent);
            
            CreateHead(head);
            CreateMain(innerContent);
            CreateTail(tail);

        }

        private void CreateHead(UGUILayout container)
        {
            var exportToLocalToggle = new Toggle("导出到本地");
            var headGroup = new HeadToggleGroupTab("页面选择器", new Vector2(520, 36), exportToLocalToggle);
            // A one-pixel separator aligned to the bottom of the head, colored from the profile.
            var line = new UGUILayout("分隔线",
                UGUILayoutOptions.Background(colors["ToogleHoverColor"], ""),
                UGUILayoutOptions.Height(1,UGUILayoutOption.Align.BottomAlign,solo:true)
            );
            container.AddElements(line,headGroup);
        }
        
        private void CreateMain(UGUILayout container)
        {
            // Row heights in pixels: cover 166, save path 60, format 44, and 76 each for frame
            // rate and resolution, whose tabs are 48 high instead of 16.
            var coverListItem = new ExportListItem("视频封面", 166, AutoLayoutAlign.Start);
            var savePathListItem = new ExportListItem("保存路径", 60, AutoLayoutAlign.Justify);
            var videoFormatListItem = new ExportListItem("视频格式", 44, AutoLayoutAlign.Justify);
            var videoFrameRateListItem = new ExportListItem("视频帧率", 76, AutoLayoutAlign.Justify);
            var resolutionListItem = new ExportListItem("分辨率", 76, AutoLayoutAlign.Justify);

            coverButton = new ExportCoverButton("点击选择封面", OnClickModifyCover);
            coverSuggestion = new ExportCoverSuggestion("封面建议", new Vector2(520, 302),500,new string[]{"PNG", "JPG", "JPEG"});
            // The save path starts at GetDefaultSaveLocating. It is changed later by the file
            // dialog opened in OnClickPreview and by format changes.
            exportPreview = new ExportPreview("浏览", GetDefaultSaveLocating(), OnClickPreview);
            
            // UI formats: MP4 AVI FLV
            var MP4 = new CheckToggle("MP4", (int)VideoFormat.MP4, Limit.free);
            var AVI = new CheckToggle("AVI", (int)VideoFormat.AVI, Limit.free);
            var FLV = new CheckToggle("FLV", (int)VideoFormat.FLV, Limit.free);
            // GetLevel goes to every tab together with toggles that carry a Limit. Only the format
            // tab gets an Action, OnChangeVideoFormat, which keeps the path's extension in step.
            videoFormatTab = new CheckToggleGroupTab("tab", new Vector2(520, 16), GetLevel, MP4, AVI, FLV);
            videoFormatTab.Action = OnChangeVideoFormat;
            
            //UI fph: 15 24 25 30 90 60 120
            var FPH15 = new CheckToggle("15FPS", 15, Limit.free);
            var FPH24 = new CheckToggle("24FPS", 24, Limit.free);
            var FPH25 = new CheckToggle("25FPS", 25, Limit.free);
            var FPH30 = new CheckToggle("30FPS", 30, Limit.particularly);
            var FPH90 = new CheckToggle("90FPS", 90, Limit.vip);
            var FPH60 = new CheckToggle("60FPS", 60, Limit.vip);
            var FPH120 = new CheckToggle("120FPS", 120, Limit.vip);   
            videoFrameRateTab = new CheckToggleGroupTab("tab", new Vector2(520, 48),GetLevel, FPH15,FPH24,FPH25,FPH30,FPH90,FPH60,FPH120);   
            
            // 450P, 720P, 1080(HD), HD 2K, HD 4K, 自定义
            var resolution450P = new CheckToggle("450P", (int)ExportResolution.p450, Limit.free);
            var resolution720P = new CheckToggle("720P", (int)ExportResolution.p720, Limit.free);
            var resolution1080P = new CheckToggle("1080(HD)", (int)ExportResolution.p1080, Limit.vip);
            var resolution2K = new CheckToggle("HD 2K", (int)ExportResolution.UHD2_5K, Limit.vip);
            var resolution4K = new CheckToggle("HD 4K", (int)ExportResolution.UHD4K, Limit.vip);
            var resolutionCustom = new CheckToggle("自定义", (int)ExportResolution.Custom, Limit.vip);
            videoResolutionTab = new CheckToggleGroupTab("tab", new Vector2(520, 48),GetLevel, resolution450P,resolution720P,resolution1080P,resolution2K,resolution4K,resolutionCustom);

            coverListItem.AddElementsToContent(coverButton, coverSuggestion);
            savePathListItem.AddElementsToContent(exportPreview);
            videoFormatListItem.AddElementsToContent(videoFormatTab);
            videoFrameRateListItem.AddElementsToContent(videoFrameRateTab);
            resolutionListItem.AddElementsToContent(videoResolutionTab);

            container.AddElements(coverListItem,savePathListItem,videoFormatListItem,videoFrameRateListItem,resolutionListItem);
        }

        /// <summary>
        /// Combines the current user's desktop folder with a fixed file name ending in .mp4. It is
        /// static, so it can run before any page exists, as it does in CreateMain.
        /// </summary>
        public static string GetDefaultSaveLocating()
        {
            // 获取用户桌面目录
            string DesktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

            // 新文件名称
            string fileName = "新建动画视频.mp4";

            // 将文件名拼接到桌面路径上，得到完整路径+文件名
            string newFilePath = Path.Combine(DesktopPath, fileName);
            
            return newFilePath;
        }
        
        private void CreateTail(UGUILayout container)
        {
            var exportButton = new ExportButton("导出", OnExportProject);

            container.AddElements(exportButton);
        }
        
        /// <summary>
        /// Starts video output through the editor. Neither the button nor the page's settings are
        /// read here.
        /// </summary>
        private void OnExportProject(ExportButton button)
        {

            Editor.Output.BeginVideoOuput();
        }

        /// <summary>
        /// Answers whether a Limit is allowed. free always passes; particularly and vip ask
        /// AccountCenter for the matching level. Any other value shows a message box and returns
        /// false.
        /// </summary>
        private bool GetLevel(Limit limit)
        {
            if (limit == Limit.free)
            {
                return true;
            }

            if (limit == Limit.particularly)
            {
                return AccountCenter.AuthParticulary(true);
            }

            if (limit == Limit.vip)
            {
                return AccountCenter.AuthEnterprise(true);
            }

            GlobalCanvas.MessageBox("无法验证登录信息");
            return false;
        }

        private void OnClickModifyCover(ExportCoverButton button)
        {
            // The picked image is shown on the cover button only when the returned path is
            // non-empty.
            FileBrowserUtil.OpenImageFile((string CoverImagePath)=>
            {
                if (CoverImagePath != "")
                {
                    coverButton.view.SetImage(CoverImagePath);
                }
            });
        }
        
        private void OnClickPreview(ExportPreview button)
        {
            // Picks the dialog's file type from the selected format, keeping the initial "mp4" for
            // any value outside the three cases. SetSavePath is handed over as the callback for
            // the chosen file.
            VideoOutputConfig videoConfig =  GetVideoConfig();
            string outPutType = "mp4";
            switch (videoConfig.videoType)
            {
                case VideoFormat.MP4:
                    outPutType = "mp4";
                    break;
                case VideoFormat.AVI:
                    outPutType = "avi";
                    break;
                case VideoFormat.FLV:
                    outPutType = "flv";
                    break;
                default:
                    break;
            }

            
            FileBrowserUtil.SelectOutputFile(SetSavePath,outPutType);
        }

        public void SetSavePath(string path)
        {
            // A null, empty or whitespace result leaves the current path unchanged; otherwise the
            // path is logged and shown in the preview bar.
            if (!string.IsNullOrWhiteSpace(path))
            {
                // Forward slashes become the system's separators, backslashes on Windows.
                path = path.Replace('/', Path.DirectorySeparatorChar);
                EvravelDebug.Log("修改保存路径为:"+path, "#0F0");
                exportPreview.exportPreviewBar.SetUrl(path);
            }
        }
        
        public void SetCover(string path)
        {
            coverButton.SetCover(path);
        }

        private void OnChangeVideoFormat(ExportCheckToggle toggle)
        {
            // Swaps the path's extension for the toggle's text in lower case. Choosing AVI turns
            // ...\x.mp4 into ...\x.avi, and a path with no extension gains one.
            string Path = exportPreview.exportPreviewBar.GetSavePath();
            string NewExtension = "."+toggle.ToggleText.ToLower();
            Path = System.IO.Path.ChangeExtension(Path, NewExtension);
            exportPreview.exportPreviewBar.SetUrl(Path);
        }
        
        public VideoOutputConfig GetVideoConfig()
        {
            // The selected resolution is looked up once for the width and once for the height, so
            // p720 gives 1280 and 720. Capture resolution is always Custom with these explicit
            // sizes, audio is mp3, and frame rate and format come from casting the tabs'
            // SelectData.
            int Width = (int)GetResolution((ExportResolution)videoResolutionTab.SelectData).x;
            int Height = (int)GetResolution((ExportResolution)videoResolutionTab.SelectData).y;
            return new VideoOutputConfig()
            {
                audioType = audioType.mp3,
                endPointChecker = null,
                resolution = CaptureBase.Resolution.Custom,
                frameRate = (CaptureBase.FrameRate)videoFrameRateTab.SelectData,
                videoType = (VideoFormat)videoFormatTab.SelectData,
                outputDir = exportPreview.GetPath(),
                Width = Width,
                Height = Height,
            };
        }

        public Vector2 GetResolution(ExportResolution type)
        {
            // Custom yields 800 by 450, the same as p450. A value outside the cases keeps
            // Vector2.zero, which gives a 0 by 0 config.
            Vector2 Resolution = Vector2.zero;
            switch (type)
            {
                case ExportResolution.Custom:
                    Resolution = new Vector2(800,450);
                    break;
                case ExportResolution.p450:
                    Resolution = new Vector2(800,450);
                    break;
                case ExportResolution.p720:
                    Resolution = new Vector2(1280,720);
                    break;
                case ExportResolution.p1080:
                    Resolution = new Vector2(1920,1080);
                    break;
                case ExportResolution.UHD2_5K:
                    Resolution = new Vector2(2560,1440);
                    break;
                case ExportResolution.UHD4K:
                    Resolution = new Vector2(3840,2160);
                    break;
            }
            return Resolution;
        }
    }
}

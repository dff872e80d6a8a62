/*
 * Gives the editor ready-made open, save and folder dialogs built on the shared in-app file
 * browser from GlobalCanvas. Each method fills in a title, the default storage folder and a preset
 * extension filter. Open dialogs pair their specific filter with the all-files filter. Save
 * dialogs pass just one filter and a suggested file name. The chosen path comes back through the
 * OnFileBrowserConfirmFile callback. Apart from the browser reference taken at construction, the
 * instance holds no state, so the methods can be called in any order.
 */
using TriLibCore.SFB;
using UnityEngine;
using PeldaRel.UI;

namespace PeldaRel.FIleBrowser
{
    internal class FileBrowserUtility : IFileBrowser
    {
        /// <summary>
        /// Matches with a wildcard pattern, while every other filter lists dot-prefixed extensions.
        /// </summary>
        internal static readonly ExtensionFilter allFiles = new ExtensionFilter("所有文件", "*.*");

        /// <summary>
        /// The three scene filters share one display label, so only the extension tells .vscene,
        /// .vmap and .json apart.
        /// </summary>
        internal static readonly ExtensionFilter visionSceneFile = new ExtensionFilter("Vision场景文件", ".vscene");

        internal static readonly ExtensionFilter staticSceneVMapFormat = new ExtensionFilter("Vision场景文件", ".vmap");

        internal static readonly ExtensionFilter staticSceneJsonFormat = new ExtensionFilter("Vision场景文件", ".json");

        internal static readonly ExtensionFilter visionProject = new ExtensionFilter("Vision Project", ".vproj");

        internal static readonly ExtensionFilter vSceneFile = new ExtensionFilter("VScene文件", ".vsab");

        internal static readonly ExtensionFilter fbxFile = new ExtensionFilter("FBX文件", ".fbx");

        internal static readonly ExtensionFilter mp3File = new ExtensionFilter("MP3音乐文件", ".mp3");

        internal static readonly ExtensionFilter mp4File = new ExtensionFilter("MP4视频文件", ".mp4");

        internal static readonly ExtensionFilter aviFile = new ExtensionFilter("AVI视频文件", ".avi");

        internal static readonly ExtensionFilter flvFile = new ExtensionFilter("FLV视频文件", ".flv");

        internal static readonly ExtensionFilter vRoleFile = new ExtensionFilter("角色文件", ".vcab");

        internal static readonly ExtensionFilter vBoard = new ExtensionFilter("白板文件", ".vboard");

        internal static readonly ExtensionFilter imageFiles = new ExtensionFilter("图像文件", ".png", ".jpg", ".jpeg");

        internal static readonly ExtensionFilter boardMedias = new ExtensionFilter("所有白板媒体文件", ".png", ".jpg", ".mp4", ".m4v", ".flv", ".avi");

        internal static readonly ExtensionFilter pptFile = new ExtensionFilter("PPT文件", ".ppt", ".pptx");

        private FileBrowser fileBrowser;

        public FileBrowserUtility()
        {
            // The browser is looked up once, so an instance must be created after
            // GlobalCanvas.Singleton exists, and it keeps using that same browser afterwards.
            fileBrowser = GlobalCanvas.Singleton.fileBrowser;
        }

        public void BrowserAndOpenProject(OnFileBrowserConfirmFile onConfirm)
        {
            fileBrowser.OpenFile(StorageInfoProvider.DefaultFolder, new ExtensionFilter[2] { visionSceneFile, allFiles }, "打开项目", onConfirm);
        }

        public void OpenImageFile(OnFileBrowserConfirmFile onConfirm)
        {
            fileBrowser.OpenFile(StorageInfoProvider.DefaultFolder, new ExtensionFilter[2] { imageFiles, allFiles }, "修改封面", onConfirm);
        }

        public void OpenMp3File(OnFileBrowserConfirmFile onConfirm)
        {
            fileBrowser.OpenFile(StorageInfoProvider.DefaultFolder, new ExtensionFilter[2] { mp3File, allFiles }, "导入音频", onConfirm);
        }

        public void OpenFbxFile(OnFileBrowserConfirmFile onConfirm)
        {
            fileBrowser.OpenFile(StorageInfoProvider.DefaultFolder, new ExtensionFilter[2] { fbxFile, allFiles }, "导入模型", onConfirm);
        }

        public void OpenRoleFile(OnFileBrowserConfirmFile onConfirm)
        {
            fileBrowser.OpenFile(StorageInfoProvider.DefaultFolder, new ExtensionFilter[2] { vRoleFile, allFiles }, "导入角色", onConfirm);
        }

        public void OpenVSceneFile(OnFileBrowserConfirmFile onConfirm)
        {
            fileBrowser.OpenFile(StorageInfoProvider.DefaultFolder, new ExtensionFilter[2] { vSceneFile, allFiles }, "导入地图", onConfirm);
        }

        public void OpenPPTFile(OnFileBrowserConfirmFile onConfirm)
        {
            fileBrowser.OpenFile(StorageInfoProvider.DefaultFolder, new ExtensionFilter[2] { pptFile, allFiles }, "导入PPT", onConfirm);
        }

        public void SaveNewTemplate(OnFileBrowserConfirmFile onConfirm)
        {
            string str = "";
            // The editor is consulted only once it is ready. The null-conditional gives null when
            // SaveAndLoad is missing, and null, empty or whitespace names all fall back to the
            // default file name below.
            if (PeldaRelEditor.isEditorReady)
            {
                str = PeldaRelEditor.Editor.SaveAndLoad?.GetSaveName();
            }

            if (string.IsNullOrWhiteSpace(str))
            {
                str = "新建万彩3D项目.vscene";
            }

            fileBrowser.SaveFile("另存文件为", StorageInfoProvider.DefaultFolder, str, new ExtensionFilter[1] { visionSceneFile }, onConfirm);
        }

        public void SaveNewStaticSceneVMap(OnFileBrowserConfirmFile onConfirm)
        {
            fileBrowser.SaveFile("保存万彩3D场景(VMAP)", StorageInfoProvider.DefaultFolder, "新建万彩3D场景", new ExtensionFilter[1] { staticSceneVMapFormat }, onConfirm);
        }

        public void SaveNewStaticScene(OnFileBrowserConfirmFile onConfirm)
        {
            fileBrowser.SaveFile("保存万彩3D场景(JSON)", StorageInfoProvider.DefaultFolder, "新建万彩3D场景", new ExtensionFilter[1] { staticSceneJsonFormat }, onConfirm);
        }

        public void SaveImageFile(OnFileBrowserConfirmFile onConfirm)
        {
            fileBrowser.SaveFile("保存图像", StorageInfoProvider.DefaultFolder, "万彩3D截图.png", new ExtensionFilter[1] { imageFiles }, onConfirm);
        }

        public void SaveAudioFile(OnFileBrowserConfirmFile onConfirm)
        {
            // The suggested name is built from the local time down to the second, with Chinese
            // unit characters between the fields, so two saves in different seconds get different
            // names.
            fileBrowser.SaveFile("保存音频", StorageInfoProvider.DefaultFolder, System.DateTime.Now.ToString("yyyy年MM月dd日HH点mm分ss秒") + "音频.mp3", new ExtensionFilter[1] { mp3File }, onConfirm);
        }

        public void SelectOutputFile(OnFileBrowserConfirmFile onConfirm, string type = "mp4")
        {
            ExtensionFilter[] filters = null;
            // Any type other than mp4, avi or flv leaves filters null, and the null is passed on
            // to SaveFile. The suggested name still takes the given type as its extension, so
            // "mov" gives 新建动画视频.mov.
            switch (type)
            {
                case "mp4": filters = new ExtensionFilter[1] { mp4File }; break;
                case "avi": filters = new ExtensionFilter[1] { aviFile }; break;
                case "flv": filters = new ExtensionFilter[1] { flvFile }; break;
            }
            fileBrowser.SaveFile("请选择保存文件", StorageInfoProvider.DefaultFolder, "新建动画视频." + type, filters, onConfirm);
        }

        public void Select(OnFileBrowserConfirmFile onConfirm, string description = "其它文件", string title = "请选择文件", params ExtensionFilter[] typies)
        {
            // The filters are passed exactly as given, with no all-files entry added. Calling with
            // no typies passes an empty array.
            fileBrowser.OpenFile(StorageInfoProvider.DefaultFolder, typies, title, onConfirm);
        }

        public void SelectFolder(OnFileBrowserConfirmFile onConfirm, string title = "请选择文件夹", string customfolder = "")
        {
            // A null, empty or whitespace folder is replaced by the default storage folder.
            if (string.IsNullOrWhiteSpace(customfolder))
            {
                customfolder = StorageInfoProvider.DefaultFolder;
            }

            fileBrowser.SelectFolder(title, customfolder, onConfirm);
        }
    }
}

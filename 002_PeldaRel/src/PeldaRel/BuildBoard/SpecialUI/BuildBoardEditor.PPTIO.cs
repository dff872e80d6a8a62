/*
 * Keeps a record of each PowerPoint import as one JSON file in Storage.Temp/PPTHistory, named
 * after the PPT file name without its extension. Records are created after an import, deleted by
 * name, and reopened through the PPT import panel. The resource panel is refreshed after each
 * record is written.
 */
using System.IO;


using TriLibCore.SFB;

using PeldaRel.Module;
using PeldaRel.PowerPoint;

namespace PeldaRel.BuildBoard.SpecialUI
{
    partial class BuildBoardEditor
    {
        /// <summary>
        /// 记录存储PPT导入记录的地址
        /// </summary>
        private string pptHistoryPath;
        /// <summary>
        /// 存储地址
        /// </summary>
        internal string PPTHistoryPath
        {
            // Each read rebuilds the path, creates the folder if it is missing, and sets the
            // backing field. DeletePPTImportHistory reads that field directly, so this getter must
            // have run before a delete.
            get
            {
                pptHistoryPath = Path.Combine(Storage.Temp, "PPTHistory");
                if (!Directory.Exists(pptHistoryPath))
                    Directory.CreateDirectory(pptHistoryPath);

                return pptHistoryPath;
            }
        }

        /// <summary>
        /// 创建PPT导入后存储的历史记录文件
        /// </summary>
        /// <param name="args"></param>
        /// <param name="thumbnailPath"></param>
        internal void CreatePPTImportHistory(PowerPointResolvedArgs args, string thumbnailPath)
        {
            PeldaRel.Module.BuildBoard.PPTHistoryInfo info = new PeldaRel.Module.BuildBoard.PPTHistoryInfo();
            info.pptFilePath = args.ppt_file;
            info.thumbnailPath = thumbnailPath;
            info.transitionFilePath = args.target_folder;
            info.transitionFileZipPath = args.zip_package;
            var hisString = LitJson.JsonMapper.ToJson(info);
            var pptname = Path.GetFileNameWithoutExtension(info.pptFilePath);
            // The key is only the file name, so two PPTs with the same name in different folders
            // share one record, and the later import overwrites it.
            var historyPath = Path.Combine(PPTHistoryPath, pptname + ".json");
            try
            {
                // A write failure is logged and not rethrown, and the resource panel is refreshed
                // only on success.
                File.WriteAllText(historyPath, hisString);
                global::PeldaRelEditor.Editor.UI.ResourcePanel.Refresh();
                EvravelDebug.Log($"创建导入历史记录【{pptname}】成功");
            }
            catch (System.Exception ex)
            {
                EvravelDebug.LogError($"创建【{pptname}】的PPT导入历史记录失败，错误信息如下\n" + ex.Message);
            }
        }
        /// <summary>
        /// 删除某个PPT的记录
        /// </summary>
        /// <param name="path"></param>
        internal void DeletePPTImportHistory(string path)
        {
            // Only the name without extension is used, so the PPT path and its .json record both
            // lead to the same history file.
            var historyFileName = Path.GetFileNameWithoutExtension(path);
            var historyPath = Path.Combine(pptHistoryPath, historyFileName + ".json");
            if (File.Exists(historyPath))
                File.Delete(historyPath);
            else UI.GlobalCanvas.MessageBox("删除失败", $"删除【{historyFileName}】的导入历史记录失败，记录的文件路径{historyPath}不存在。");


        }
        /// <summary>
        /// 打开某个PPT
        /// </summary>
        /// <param name="path"></param>
        internal void OpenPPTImportHistory(string path)
        {

            // A missing PPT shows a message and leaves its record in place.
            if (File.Exists(path))
            {
                UI.GlobalCanvas.Singleton.PPTImportPanel.LoadPPTFile(path);

            }
            else
            {
                UI.GlobalCanvas.MessageBox("记录无效", "记录的PPT文件路径" + path + "不存在，请检查文件是否被移动或删除。");
            }
        }
    }
}

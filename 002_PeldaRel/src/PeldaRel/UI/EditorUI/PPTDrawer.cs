/*
 * Drawer for the ppt resource type that lists past PPT imports, each stored as a JSON file in the
 * editor's history folder, and lets the user open or delete them. ActiveResource rebuilds the list
 * from disk on every call. DeleteHistory calls ActiveResource again after removing an entry, so
 * the view follows the folder contents.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using PeldaRel.BuildBoard.SpecialUI;
using PeldaRel.Module.BuildBoard;

namespace PeldaRel.UI.EditorUI
{

    class PPTDrawer : ResourcePanelDrawerCustom
    {
        PPTDrawerUI pptDrawerUI;
        List<PPTHistoryInfo> pptHistoryInfos;

        public PPTDrawer(string name) : base(name)
        {
            pptHistoryInfos = new List<PPTHistoryInfo>();
        }

        BuildBoardEditor BuildBoardEditor => PeldaRelEditor.Editor.BuildBoardEditor;

        protected override IEnumerator CreateElements()
        {
            yield return null;

            // The UI is loaded under the parent's Rect and given a back-reference to this drawer,
            // so it can reach OpenHistory and DeleteHistory.
            Element = pptDrawerUI = UIMgr.Load<PPTDrawerUI>(Parent.Rect);
            pptDrawerUI.pptDrawer = this;
            UpdateGUIOptions();
        }

        public override void ActiveResource(mResources res)
        {
            base.ActiveResource(res);
            // The list is cleared first so repeated activations do not pile up entries. Each file
            // in the folder is parsed as one PPTHistoryInfo, in the order Directory.GetFiles
            // returns them.
            pptHistoryInfos.Clear();
            var history = BuildBoardEditor.PPTHistoryPath;
            var files = Directory.GetFiles(history);
            for (int i = 0, length = files.Length; i < length; i++)
            {
                var path = files[i];
                var json = File.ReadAllText(Path.Combine(history,path));
                var info = JsonMapper.ToObject<PPTHistoryInfo>(json);
                pptHistoryInfos.Add(info);
            }
            pptDrawerUI.DrawScrollView(pptHistoryInfos);
        }

        internal void OpenHistory(string path)
        {
            BuildBoardEditor.OpenPPTImportHistory(path);
        }

        internal void DeleteHistory(string path)
        {
            BuildBoardEditor.DeletePPTImportHistory(path);
            // Passes null because only the history folder is re-read; the base call just shows the
            // drawer again.
            ActiveResource(null);
        }
    }

}

/*
 * Keeps the recent-project history as one JSON file per project name in a History folder under
 * Storage.Temp, and hands the loaded records to RecentProjectScrollViewUI for drawing. The
 * constructor builds a Content child holding the NoProject placeholder and makes sure the folder
 * exists. checkMe creates the UI element, and AfterCheckUI gives it the two rects, builds its pool
 * and draws the first list. Remove and clear delete files and then reread the whole folder through
 * DrawScrollView, while AddRecentProject only writes a file. recentProjectDatas caches the last
 * read, and RemoveRecentProject and SearchRecentProject need it filled by an earlier draw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using Evravel.AnimizRest;
using UnityGUIFramework.Essential;
using UnityEngine.EventSystems;
using System.Collections;
using LitJson;
using PeldaRel.UI.EditorUI;
using System.Linq;
using PeldaRel.UI.Common;
using PeldaRel.UI.UIAlias;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.Home
{
    class RecentProjectScrollView : UGUILayout
    {
        private string storagePath;
        private string lastStorgaePath;
        private List<RecentProjectData> recentProjectDatas;
        private RecentProjectScrollViewUI recentProjectScrollViewUI;
        private UGUILayout content;
        private NoProject noProject;

        /// <summary>
        /// The null-conditional makes this false, not true, before the first draw: while the list
        /// is still null, null == 0 is false.
        /// </summary>
        internal bool IsNoRecentProject { get { return recentProjectDatas?.Count == 0; } }

        public RecentProjectScrollView(string name, params UGUILayoutOption[] options) : base(name, options)
        {
            // The background added here is made transparent in AfterCheckUI.
            AddCustomOptions
                (
                UGUILayoutOptions.Padding(0, 0, 56, 0),
                UGUILayoutOptions.Background()
                );
            InitComponents();
            InitStoragePath();
        }

        private void InitComponents()
        {
            content = new UGUILayout("Content",
                UGUILayoutOptions.Padding(0),
                UGUILayoutOptions.MaskGraphic());
            noProject = new NoProject("No Project");

            AddElements(content);
            content.AddElements(noProject);
        }
        private void InitStoragePath()
        {
            storagePath = Path.Combine(Storage.Temp, "History");
            if (!Directory.Exists(storagePath))
            {
                Directory.CreateDirectory(storagePath);
            }
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                // The back-reference lets the UI route open and delete requests to this object.
                Element = recentProjectScrollViewUI = CreateBlankInstance<RecentProjectScrollViewUI>();

                recentProjectScrollViewUI.recentProjectScrollView = this;
                UpdateGUIOptions();
            }
        }

        protected override IEnumerator AfterCheckUI()
        {
            yield return null;
            Rect.Find("[background]").GetComponent<Image>().color = Color.clear;
            recentProjectScrollViewUI.content = content.Rect;
            recentProjectScrollViewUI.noProject = noProject.Rect;
            // The pool has to exist before the first draw, because UpdateElements pops tiles from
            // it.
            recentProjectScrollViewUI.InitObjetPool();
            DrawScrollView();
        }

        /// <summary>
        /// 绘制列表
        /// </summary>
        internal void DrawScrollView()
        {
            if (recentProjectDatas == null)
            {
                recentProjectDatas = new List<RecentProjectData>();
            }
            // The same list instance is cleared and refilled from disk each time, so deleted or
            // rewritten files show up; the UI keeps a reference to this instance.
            recentProjectDatas.Clear();
            recentProjectDatas.AddRange(GetDataFromFile());
            recentProjectDatas.Sort(SortByTimeDescending);

            recentProjectScrollViewUI.DrawScrollView(recentProjectDatas);
        }
        private List<RecentProjectData> GetDataFromFile()
        {
            var query = new List<RecentProjectData>();
            // Every file in the history folder is parsed as JSON; a file that cannot be read or
            // parsed is logged and skipped; an empty one, which parses as null, is skipped.
            var filePaths = Directory.GetFiles(storagePath);
            for (int i = 0, length = filePaths.Length; i < length; i++)
            {
                try
                {
                    var record = JsonMapper.ToObject<RecentProjectData>(File.ReadAllText(filePaths[i]));
                    if (record != null)
                        query.Add(record);
                }
                catch (Exception e)
                {
                    EvravelDebug.LogError(string.Format("读取最近工程记录{0}异常，错误信息如下：\n{1}", filePaths[i], e));
                }
            }

            return query;
        }
        private int SortByTimeDescending(RecentProjectData x, RecentProjectData y)
        {
            // The reversed comparison puts newer records first: one written at 10:00 sorts ahead
            // of one written at 09:00.
            return y.WriteTime.CompareTo(x.WriteTime);
        }

        /// <summary>
        /// 打开本地工程
        /// </summary>
        internal void OpenProject(RecentProjectData data)
        {
            EvravelDebug.Log($"打开工程[{data.Name}]");
            SceneMgr.LoadProjectExtra(data.ProjectFilePath, false);

            // The timestamp is refreshed and the record rewritten after the load call, so the
            // project moves to the front on the next draw; the list is not redrawn here.
            data.WriteTime = DateTime.Now;
            AddRecentProject(data);
        }
        internal void AddRecentProject(RecentProjectData data)
        {
            // Files are keyed by project name, so a second project with the same name overwrites
            // the first record, and RemoveRecentProject finds the file by that same name.
            string filePath = Path.Combine(storagePath, data.Name + ".json");
            string json = JsonMapper.ToJson(data);
            try
            {
                File.WriteAllText(filePath, json);
            }
            catch (Exception e)
            {
                EvravelDebug.LogError(string.Format("添加最近工程{0}异常，错误信息如下：\n{1}", data.Name, e));
            }
        }
        internal void RemoveRecentProject(string name)
        {
            // Only the first matching record's file is deleted. The list itself is rebuilt by
            // DrawScrollView, and an unknown name just redraws.
            for (int i = recentProjectDatas.Count, j = 0; j < i; j++)
            {
                if (recentProjectDatas[j].Name == name)
                {
                    File.Delete(Path.Combine(storagePath, recentProjectDatas[j].Name + ".json"));
                    break;
                }
            }
            DrawScrollView();
        }
        /// <summary>
        /// 清除所有工程的历史记录
        /// </summary>
        internal void ClearAll()
        {
            // Every file in the folder is removed, whatever its extension.
            FileInfo[] fileInfos = new DirectoryInfo(storagePath).GetFiles();
            for (int i = fileInfos.Length, j = 0; j < i; j++)
            {
                File.Delete(fileInfos[j].FullName);
            }
            DrawScrollView();
        }
        internal void SearchRecentProject(string keyword)
        {
            // A blank or whitespace-only keyword restores the full list from disk.
            if (string.IsNullOrWhiteSpace(keyword))
            {
                DrawScrollView();
                return;
            }

            var query = new List<RecentProjectData>();
            // Filters the cached list with case-sensitive ordinal matching: the keyword "ab"
            // matches "cabin" but not "AB Demo". The cache itself is left unchanged.
            for (int i = recentProjectDatas.Count, j = 0; j < i; j++)
            {
                if (recentProjectDatas[j].Name.Contains(keyword))
                {
                    query.Add(recentProjectDatas[j]);
                }
            }
            query.Sort(SortByTimeDescending);
            recentProjectScrollViewUI.DrawScrollView(query);
        }
    }
}

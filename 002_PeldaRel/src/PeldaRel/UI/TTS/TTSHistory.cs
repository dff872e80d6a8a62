/*
 * Builds the text-to-speech history panel: a bordered box holding a scrolling ListView of
 * HistoryListItem rows fed from TTSHistoryMgr. The constructor only records layout options;
 * checkMe later creates the UILayout GameObject and applies them, and AfterCheckUI then loads the
 * records with RefreshList. Rows are reused across refreshes: ListView.ClearItems hides them all,
 * RefreshList rebinds as many as there are records, and new rows are created only when needed.
 * Deleting a row removes its file through the manager and rebuilds the list, while the add button
 * is forwarded to whoever set addItemFun.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Evravel.TTS.Data.Response;
using Evravel.TTS.Data.Role;
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.TTS
{
    /// <summary>
    /// Plain holder pairing a name with a TTSService and its ResponseTTSSpeckerList.
    /// </summary>
    internal class ServiceData
    {
        public string name;
        public TTSService service;
        public ResponseTTSSpeckerList types;

        public ServiceData(string name, TTSService service, ResponseTTSSpeckerList types)
        {
            this.name = name;
            this.service = service;
            this.types = types;
        }
    }

    public class TTSHistory:UGUILayout
    {
        ListView view;
        Vector2 size;
        List<HistoryListItem> items;
        ColorProfile colors = TTSPage.colors;
        UGUILayoutOption[] customOptions;
        /// <summary>
        /// Remembered so checkMe can apply a visibility that was set before the element existed.
        /// </summary>
        public bool isVisible = false;
        public TTSHistory(string name, Vector2 size)
        {
            this.name = name;
            this.size = size;
            items = new List<HistoryListItem>();
            Init();
            // Stored, not applied: checkMe applies these once the element has been created.
            AddGUI(
                UGUILayoutOptions.Size((int)size.x, (int)size.y, UGUILayoutOption.Align.MiddleTop, 456, -25),
                UGUILayoutOptions.Background(colors["按钮背景色"],"main_view_background"));
        }
        public bool Visible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
                base.SetVisible(isVisible);
            }
        }

        public void SetVisible(bool v)
        {
            isVisible = v;
            base.SetVisible(isVisible);
        }

        void Init() {
            UGUILayout border = new UGUILayout("border", 
                UGUILayoutOptions.Size((int)size.x-2, (int)size.y-2),
                UGUILayoutOptions.Background(colors["语音合成背景色"],"main_view_background")
                );
            // Item cells are 290 by 120 with 15 of padding; the list takes the panel's full size
            // and sits inside the border, which is 2 smaller each way.
            view = new ListView("历史记录", size, new Vector2(290, 120), 15);
            view.IsBar = true;
            new IconButton("listBar","TTS_Bar", colors["按钮背景色"], colors["按钮背景色hover"], colors["TTSlistBar"],
                OnDownBar);
            AddElements(border);
            border.AddElements(view);
        }

        public void RefreshList() {
            
            // The manager returns its cached list itself, so this Reverse also reorders the cache
            // until the next reload.
            List<TTSData> datas = TTSHistoryMgr.GetTTSHistoryDatas();
            datas.Reverse();
            // Hides and deselects every existing row and scrolls to the top; the loop below
            // re-shows only rows that still have a record, so with 5 rows and 3 records, rows 3
            // and 4 stay hidden.
            view.ClearItems();
            for (int i = 0; i < items.Count; i++)
            {
                if (i < datas.Count)
                {
                    items[i].Visible = true;
                    items[i].SetData(datas[i]);
                }
            }
            // Creates rows only for records beyond the existing row count; with 2 rows and 4
            // records, rows are built for records 2 and 3.
            for (int i = items.Count; i < datas.Count; i++)
            {
                HistoryListItem item = new HistoryListItem(datas[i].role.RoleName, datas[i]);
                item.delectFun = DeleteItem;
                item.addFun = AddItem;
                AddElements(item);
                view.AddItem(item);
                items.Add(item);
            }
            view.Refresh();
            if (items.Count > 0)
                items[0].IsSelect = true;
        }

        void DeleteItem(TTSData data) {
            // RefreshList scrolls back to the top through ClearItems, so the scroll ratio is saved
            // here and restored after the rebuild.
            float value = view.BarRatio;
            TTSHistoryMgr.DeleteTTSHistoryData(data);
            RefreshList();
            view.BarRatio = value;
        }

        public Action<TTSData> addItemFun;
        void AddItem(TTSData data) {
            if (addItemFun != null)
                addItemFun(data);
        }

        void OnDownBar(IconButton btn) {
        }
        /// <summary>
        /// Defers the first load of records to the end of the frame after the UI check.
        /// </summary>
        protected override IEnumerator AfterCheckUI()
        {
            yield return new WaitForEndOfFrame();
            RefreshList();
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                RectTransform rect = new GameObject(this.name).AddComponent<RectTransform>();
                Transform parent;
                if (Parent != null && Parent.Element != null)
                    parent = Parent.Element.transform;
                else
                    parent = null;
                if (parent != null)
                    rect.SetParent(parent);

                Element = rect.gameObject.AddComponent<UILayout>();

                if (customOptions != null)
                {
                    foreach (var opt in customOptions)
                    {
                        opt.Apply(this);
                    }
                }
                // Goes through the property so a visibility set before the element existed reaches
                // it.
                Visible = isVisible;
            }
        }

        /// <summary>
        /// Replaces any options stored earlier instead of appending to them.
        /// </summary>
        private void AddGUI(params UGUILayoutOption[] opts)
        {
            this.customOptions = opts;
        }
    }
}

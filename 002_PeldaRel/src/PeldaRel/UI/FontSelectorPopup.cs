/*
 * Runs a font picker popup that holds a Chinese and an English font list, each read from a JSON
 * file, lets a toggle switch between them and filters the active one by keyword. Start builds a
 * DataDrawerWorkFlow around the item prefab and scrollbar, loads both lists and assigns the one
 * matching the toggle. Each frame, Update eases the toggle knob, swaps lists when the toggle
 * changes, redraws, shows the empty-list placeholder and closes on a click outside. Items call
 * ApplyFont, which resolves the font through FontCenter, hides the popup and passes the result to
 * onFontSelected. Hover state lives on dynPnl.pointerStay.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Evravel.AnimizRest;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PeldaRel.UI
{
    public class FontSelectorPopup : RectMonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        Scrollbar panelScrollbar;

        [SerializeField] 
        VisionSearchField searchField;
        
        [SerializeField] 
        Toggle chToggle;
        
        [SerializeField] 
        RectTransform toggleGraphic;

        [SerializeField]
        GameObject none;

        /// <summary>
        /// Both are filled by LoadFontList; a file that cannot be read or parsed gives an empty
        /// list here.
        /// </summary>
        List<AnimizAssetInfo> en_Fonts;
        List<AnimizAssetInfo> cn_Fonts;
        List<AnimizAssetInfo> searchResults;
        /// <summary>
        /// Toggle value at the last list swap; Update compares it with the live toggle to detect a
        /// change.
        /// </summary>
        bool lastCN;

        DataDrawerWorkFlow<AnimizAssetInfo, FontSelectorPopupItem> dynPnl;

        [SerializeField]
        FontSelectorPopupItem prefab;

        [SerializeField]
        Range scrollRange;

        public Action<UnityFontInfo> onFontSelected;
        
        protected override void Start()
        {
            searchResults = new List<AnimizAssetInfo>();
            // The popup starts on the Chinese list; updateLoadList reads this value once the lists
            // are loaded.
            chToggle.isOn = true;
            
            dynPnl = new DataDrawerWorkFlow<AnimizAssetInfo, FontSelectorPopupItem>(prefab,
                panelScrollbar, onSetCreateNew);

            searchField.OnKeywordSubmit.AddListener(OnSearchKeywordSubmit);

            LoadFontList();
            updateLoadList();
        }
        protected override void OnEnable()
        {
            // Moving to the last sibling draws the popup above its siblings while open; OnDisable
            // moves it back to index 1.
            transform.SetAsLastSibling();
        }
        
        protected override void OnDisable()
        {
            transform.SetSiblingIndex(1);
        }
        
        void Update()
        {
            AnimateGraphics();

            // A toggle change replaces any search results with the full list for the newly
            // selected language.
            if (lastCN != chToggle.isOn)
            {
                updateLoadList();
            }

            // With no list assigned, the popup logs an error and deactivates itself instead of
            // drawing.
            if (dynPnl.assets == null)
            {
                tryFallbackList();
                return;
            }

            dynPnl.UpdateListView();
            IsContentNone();
            TryClosePanelIfNeed();
        }

        void IsContentNone()
        {
            if (dynPnl.assets.Count == 0)
            {
                none.SetActive(true);
                return;
            }

            none.SetActive(false);
        }

        void OnSearchKeywordSubmit(string key)
        {
            EvravelDebug.Log("搜索字体");
            
            // The same searchResults list is handed to dynPnl.assets, so it is cleared and
            // refilled in place on every search.
            searchResults.Clear();

            if (chToggle.isOn)
            {
                SearchFont(cn_Fonts, key);
            }
            else
            {
                SearchFont(en_Fonts, key);
            }

            dynPnl.assets = searchResults;
            dynPnl.UpdateListView();
        }

        void SearchFont(List<AnimizAssetInfo> lists, string key)
        {
            int count = lists.Count;
            for (int j = 0; j < count; j++)
            {
                // Matching is a case-insensitive substring test: key "ARI" matches a font named
                // "Arial".
                if (lists[j].name.ToLower().Contains(key.ToLower()))
                {
                    searchResults.Add(lists[j]);
                }
            }
        }

        void updateLoadList()
        {
            lastCN = chToggle.isOn;
            
            dynPnl.assets = chToggle.isOn ? cn_Fonts : en_Fonts;
        }

        void onSetCreateNew(FontSelectorPopupItem item)
        {
            item.Parent = this;
        }

        void TryClosePanelIfNeed()
        {
            if (UserInputUtility.GetDown(0))
            {
                if (dynPnl.pointerStay == false)
                {
                    SetVisible(false);
                }
            }
        }
        void AnimateGraphics()
        {
            if (toggleGraphic != null)
            {
                // When the toggle is on, the knob heads for x = scrollRange.Min, otherwise
                // scrollRange.Max; each frame closes 22.5% of the remaining gap, so the easing
                // speed depends on frame rate.
                Vector2 targetAnchorAnchoredPosition = Vector2.right * (chToggle.isOn ? scrollRange.Min : scrollRange.Max);
                    toggleGraphic.anchoredPosition = Vector2.Lerp(toggleGraphic.anchoredPosition,
                    targetAnchorAnchoredPosition,
                    0.225f);
            }
        }

        void LoadFontList()
        {
            en_Fonts = loadListFrom(VisionFontSelector.GetFontTemplistLocation_En());
            cn_Fonts = loadListFrom(VisionFontSelector.GetFontTemplistLocation_Cn());
        }

        List<AnimizAssetInfo> loadListFrom(string filePath)
        {
            // Any read or parse exception is swallowed and falls through to the empty list below.
            try
            {
                return VisionHelper
                    .ToObject<List<AnimizAssetInfo>>(File.ReadAllText(filePath));
            }
            catch
            {
                
            }

            return new List<AnimizAssetInfo>();
        }

        void tryFallbackList()
        {
            EvravelDebug.LogError("无法读取到字体列表");
            gameObject.SetActive(false);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            dynPnl.pointerStay = false;
        }
        
        public void OnPointerEnter(PointerEventData eventData)
        {
            dynPnl.pointerStay = true;
        }

        internal void ApplyFont(AnimizAssetInfo data)
        {
            // Language is inferred from membership: any entry not found in en_Fonts is treated as
            // Chinese.
            var isCN = !en_Fonts.Contains(data);
            
            var info = PeldaRelEditor.Editor.FontCenter.GetFontInfo(data, isCN);
            
            // The popup hides before the callback runs, so a handler that shows it again is not
            // undone.
            SetVisible(false);

            onFontSelected?.Invoke(info);
        }

        void SetVisible(bool v)
        {
            gameObject.SetActive(v);
        }
    }
}

/*
 * Shows the editor's subtitles as a list where only rows near the visible window exist, each
 * placed by absolute position from an eased scroll offset. Once the editor is ready and has a
 * Subtitles module, Update turns wheel or scrollbar input into a target offset each frame. It then
 * eases scrollOffset toward that target, and rebuilds the panel only when a hash of the subtitle
 * count, the player time and scrollOffset changes. RefreshPanel pushes rows outside the window
 * onto ds.freeToUse, gets new ones through CreateDisplay and positions every kept row. Pointer
 * enter and exit gate wheel scrolling.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel.GameFrame;
using PeldaRel.Module;

namespace PeldaRel.UI
{
    [Alias(prefabName = "EditorUI/SettingUI/Part/Panel/SubtitleListPanelUI")]
    class SubtitleListPanelUI : UIElement, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private SubtitleListPanelLi prefab;
        [SerializeField] private GameObject nothingTips;
        [SerializeField] private Button createFirstSubtitle;
        [SerializeField] private Scrollbar scrollbar;

        [SerializeField] private float ScrollSpeed = 200f;

        private DataStrcu<SubtitleListPanelLi> ds;

        private Dictionary<int, SubtitleListPanelLi> index2item = new Dictionary<int, SubtitleListPanelLi>();

        private SubtitlesModule core;

        /// <summary>
        /// Hash from the last refresh; OnDisable sets it to -1, so the first Update after
        /// re-enabling refreshes unless the new hash happens to be -1.
        /// </summary>
        int stateCode = 0;

        /// <summary>
        /// Scrollable is the list height minus the panel height, floored at 0; destinateOffset is
        /// the target offset, and scrollOffset is the eased value that rows are placed by.
        /// </summary>
        float Scrollable = 0f;
        float destinateOffset = 0f;
        float scrollOffset = 0f;
        int startindex = 0;

        /// <summary>
        /// Scrollbar value seen last frame; a mismatch means the bar was moved by the user.
        /// </summary>
        float lastScrollValue;

        bool pointerStay = false;

        protected override void Start()
        {
            ds = new DataStrcu<SubtitleListPanelLi>();
            ds.prefab = prefab;

            prefab.gameObject.SetActive(false);
            var rt = prefab.Rect;
            rt.anchorMin = rt.anchorMax = rt.pivot = Vector2.up;
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 340f);

            createFirstSubtitle.onClick.AddListener(tryCreateFirstSubtitle);
        }

        private void tryCreateFirstSubtitle()
        {
            // Reads the module again on each click instead of relying on Update having set core.
            core = PeldaRelEditor.Editor?.Subtitles;
            if (core == null)
            {
                return;
            }

            core.CreateSubtitleAtTime(-1);
        }

        protected override void OnDisable()
        {
            stateCode = -1;
        }
        private void Update()
        {
            if (!PeldaRelEditor.isEditorReady)
            {
                return;
            }


            core = PeldaRelEditor.Editor?.Subtitles;
            if (core == null)
            {
                return;
            }

            UpdateNewDestination();

            LerpNewOffsetValue();

            // Any change in count, player time or scrollOffset forces a full refresh, so while
            // scrollOffset is still easing the panel refreshes every frame.
            int newHash = MixHashUtil.MixHash(MixHashUtil.MixHash(core.subtitleCount, Player.Time.time), scrollOffset).GetHashCode();
            if(newHash != stateCode)
            {
                stateCode = newHash;
                RefreshPanel();
            }

        }



        private void ClearAllItems()
        {
            foreach (var item in index2item)
            {
                SubtitleListPanelLi go = item.Value;
                go.Recycle();
                ds.alreadyDisplay.Remove(go);
                ds.freeToUse.Push(go);
            }

            index2item.Clear();
        }


        private void RefreshPanel()
        {
            if(core.subtitleCount == 0)
            {
                Scrollable = 0;
                nothingTips.gameObject.SetActive(true);
                scrollbar.gameObject.SetActive(false);
                ClearAllItems();
                return;
            }
            else
            {
                nothingTips.gameObject.SetActive(false);
            }


            float itemHeight = prefab.Rect.rect.height;
            int itemSpace = 5;

            // Total list height: with rows 40 high, 5 apart and 20 subtitles this is 20*45+50 =
            // 950; in a 400-high panel Scrollable is 550 and the bar size 400/950 ≈ 0.42.
            float candidateHeight = core.subtitleCount * (itemSpace + itemHeight) + 50/*方便移动*/;
            float guiHeight = this.Rect.rect.height;
            Scrollable = candidateHeight - guiHeight;

            // The bar is shown only when more than 5 units can scroll, though positive values up
            // to 5 still shrink it; negative values are clamped to 0 afterwards for the offset
            // logic.
            scrollbar.gameObject.SetActive(Scrollable > 5f);
            if (Scrollable > 0f)
            {
                scrollbar.size = guiHeight / candidateHeight;
            }
            else
            {
                scrollbar.size = 1;
                scrollbar.value = 0;
            }

            Scrollable = Scrollable <= 0 ? 0 : Scrollable;


            // First row drawn, one before the first visible one: with scrollOffset 100 and 45-unit
            // rows, (100+5)/45 truncates to 2, and minus 1 gives 1.
            startindex = (int)(((scrollOffset + itemSpace) / (itemSpace + itemHeight))) - 1;
            if (startindex < 0)
            {
                startindex = 0;
            }

            // Rows that fit the panel plus one, plus one more past the end: a 400 panel with
            // 45-unit rows gives maxDisplay 8+1 = 9, so from startindex 1 endindex is 11 and rows
            // 1 to 10 are drawn.
            int maxDisplay = (int)(guiHeight / (itemSpace + itemHeight)) + 1;
            int endindex = startindex + maxDisplay + 1;

            
            // Keys are collected first and removed afterwards, because removing from index2item
            // while iterating it throws.
            List<int> workingKeys = new List<int>();
            foreach (var item in index2item)
            {
                int i = item.Key;
                // Rows outside the window, or past the current count after subtitles were removed,
                // go back to the pool.
                if (i < startindex || i >= endindex || (i < 0 || i >= core.subtitleCount))
                {
                    workingKeys.Add(item.Key);


                    SubtitleListPanelLi go = item.Value;
                    go.Recycle();
                    ds.alreadyDisplay.Remove(go);
                    ds.freeToUse.Push(go);
                }

            }

            foreach(var key in workingKeys)
            {
                index2item.Remove(key);
            }

            // A kept row is given the subtitle now at its index, so it matches the current list
            // even after subtitles were added or removed.
            for (int i = startindex; i < core.subtitleCount && i < endindex; i++)
            {
                Subtitle m_subtitle = core.GetSubtitle(i);
                if (!index2item.ContainsKey(i))
                {
                    index2item.Add(i, CreateDisplay(m_subtitle));
                }
                else
                {
                    index2item[i].SetSubtitle(m_subtitle);
                }
            }


            foreach (var item in index2item)
            {
                int index = item.Key;
                SubtitleListPanelLi panel = item.Value;
                // Row i sits i*(itemHeight+5) below the top, shifted up by scrollOffset;
                // Vector2.down turns that into a negative y.
                float displayOffset = (index * (itemSpace + itemHeight)) - scrollOffset;
                panel.Rect.anchoredPosition = Vector2.down * displayOffset;
                panel.RefreshUI();
            }

        }

        void LerpNewOffsetValue()
        {
            float lerpSpeed = 0.225f;
            // A target past either end is pulled back toward the range by 22.5% of the gap each
            // frame, which gives an elastic overshoot; the target is then truncated to whole
            // units.
            if (destinateOffset < 0)
            {
                destinateOffset = Mathf.Lerp(destinateOffset, 0, lerpSpeed);
            }
            else if (destinateOffset > Scrollable)
            {
                destinateOffset = Mathf.Lerp(destinateOffset, Scrollable, lerpSpeed);
            }

            destinateOffset = (int)destinateOffset;
            if (scrollOffset != destinateOffset)
            {
                scrollOffset = Mathf.Lerp(scrollOffset, destinateOffset, lerpSpeed);
                // Lerp alone never reaches the target, so scrollOffset snaps to it once within 1
                // unit, which stops the per-frame refreshes.
                if (Mathf.Abs(destinateOffset - scrollOffset) < 1)
                {
                    scrollOffset = destinateOffset;
                }
            }

            if (Scrollable <= 0)
            {
                scrollOffset = 0;
            }
        }

        void UpdateNewDestination()
        {
            if (pointerStay && Scrollable > 0f)
            {
                var wheelOffset = -UserInputUtility.GetMouseWheel();
                if (wheelOffset != 0f)
                {
                    // The wheel sets the target relative to the current eased offset, and it may
                    // leave 0..Scrollable until LerpNewOffsetValue pulls it back. lastScrollValue
                    // is updated along with the bar, so the check below does not treat this as a
                    // drag.
                    destinateOffset = scrollOffset + 35 * wheelOffset * ScrollSpeed;
                    lastScrollValue = scrollbar.value = destinateOffset / this.Scrollable;
                }
            }

            if (lastScrollValue != scrollbar.value)
            {
                lastScrollValue = scrollbar.value;
                destinateOffset = scrollbar.value * this.Scrollable;
            }
        }

        /// <summary>
        /// CreateDisplay
        /// </summary>
        private SubtitleListPanelLi CreateDisplay(Subtitle subtitle)
        {
            var go = ds.GetT();
            ds.alreadyDisplay.Add(go);
            go.Prepare();
            go.SetSubtitle(subtitle);
            return go;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            pointerStay = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            pointerStay = false;
        }
    }
}

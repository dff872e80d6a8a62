/*
 * Builds a row of tab buttons from a list of labels and keeps at most one of them highlighted.
 * Start builds the row from the serialized list and selects the serialized index. SetList rebuilds
 * the row by reusing pooled SettingSubTab instances and hiding any extras, then lays them out in
 * equal-width slots. Each tab's click goes to SelectIndex, which moves the highlight and raises
 * onSelectIndex.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PeldaRel.UI.Setting
{
    public class SettingTab : MonoBehaviour
    {
        [SerializeField] private RectTransform rect;

        [SerializeField]
        private List<string> list = new List<string>();

        [SerializeField]
        private int index;

        /// <summary>
        /// Pool of created tabs, kept across SetList calls. It is only ever added to, so it holds
        /// as many tabs as the longest list seen so far.
        /// </summary>
        private List<SettingSubTab> tabs = new List<SettingSubTab>();
        public Action<int> onSelectIndex;

        private void Start()
        {
            SetList(list);

            SelectIndex(index);
        }

        public void SetList(List<string> list)
        {
            this.list = list;
            CreateList();
        }

        public void SetIndex(int index)
        {
            this.index = index;
            SelectIndex(index);
        }


        private void CreateList()
        {
            SettingSubTab tab;

            // Tabs beyond the new list length are hidden instead of destroyed, so a later, longer
            // list turns them back on rather than loading new ones.
            if (tabs.Count > list.Count)
            {
                for (int j = list.Count; j < tabs.Count; j++)
                {
                    tabs[j].gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < list.Count; i++)
            {
                if (i < tabs.Count)
                {
                    tabs[i].gameObject.SetActive(true);
                    tab = tabs[i];
                }
                else
                {
                    tab = UIMgr.Load<SettingSubTab>(rect);
                    tabs.Add(tab);
                }

                tab.SetLabel(list[i]);
                tab.SetIndex(i);

                // The shape depends on the position in the row. With three labels the tabs get
                // left, center and right; with a single label that tab gets one.
                if (list.Count == 1)
                {
                    tab.SetTabType(TabType.one);
                }
                else if (i == 0)
                {
                    tab.SetTabType(TabType.left);
                }
                else if (i == (list.Count - 1))
                {
                    tab.SetTabType(TabType.right);
                }
                else
                {
                    tab.SetTabType(TabType.center);
                }

                // A click only moves the highlight and raises the event. It does not update the
                // serialized index field, which only SetIndex stores.
                tab.onClick = SelectIndex;
            }

            DrawSubSize();
        }

        private void DrawSubSize()
        {
            // Slot i spans from i/count to (i+1)/count of the container width. For a width of 300
            // and 3 labels, tab 1 gets toLeft 100 and toRight 100, so it covers 100 to 200. Hidden
            // pooled tabs are also positioned, past the right edge.
            for (int i = 0; i < tabs.Count; i++)
            {
                float width = rect.rect.width;

                float toLeft = ((float)i / list.Count) * width;
                float toRight = width - (((float)(i + 1) / list.Count) * width);
                RectTransform r = tabs[i].Rect;

                r.offsetMin = new Vector2(toLeft, 0);
                r.offsetMax = new Vector2(-toRight, 0);
            }
        }

        private void ClearSelect()
        {
            for (int i = 0; i < tabs.Count; i++)
            {
                tabs[i].SetSelect(false);
            }
        }

        /// <summary>
        /// The highlight is cleared first, so an index outside the range leaves nothing selected.
        /// Any index except -1 still raises onSelectIndex, while -1 clears the highlight without
        /// notifying.
        /// </summary>
        private void SelectIndex(int index)
        {
            ClearSelect();
            for (int i = 0; i < tabs.Count; i++)
            {
                if (index == i)
                {
                    tabs[i].SetSelect(true);
                }
            }
            if (index != -1)
            {
                onSelectIndex?.Invoke(index);
            }
        }
    }
}

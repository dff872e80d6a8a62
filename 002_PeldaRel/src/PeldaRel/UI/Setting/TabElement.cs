/*
 * An integer setting backed by a SettingTab: the serialized tab names fill the tab on Start, and a
 * user selection stores its index as Value and reports it through DrawData.
 */
using System;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Element/TabSetting")]
    public class TabElement : BaseElement<int>
    {
        [SerializeField]
        private SettingTab tab;
        [SerializeField]private System.Collections.Generic.List<string> tabs;

        [SerializeField]private int index;

        protected override int Value { get;  set; }

        protected override void Start()
        {
            tab.SetList(tabs);
            tab.onSelectIndex = SelectIndex;
        }




        public void SetTabList(System.Collections.Generic.List<string> tabs)
        {
            this.tabs = tabs;
            tab.SetList(tabs);
        }

        public void SetIndex(int index)
        {
            // SetIndex only records the index; it neither reports it nor changes the tab's visible
            // selection.
            Value = this.index = index;
        }

        private void SelectIndex(int index)
        {
            Value = this.index = index;
            // An index past the end of the list is stored but not reported.
            if(index < tabs.Count)
            {
                RefreshData();
            }
        }
    }
}

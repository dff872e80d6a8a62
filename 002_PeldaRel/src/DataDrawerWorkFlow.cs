/*
 * Keeps a scrolling list that shows only the rows near the visible window and reuses item objects
 * as rows scroll out. UpdateListView is meant to be called repeatedly. Each call sizes the
 * scrollbar, applies mouse-wheel input and eases the offset toward the scroll target. It then
 * recycles items whose index left the visible range into ds.freeToUse, creates or refreshes items
 * for the range, and positions every displayed item from its DataIndex. The scrollbar and the
 * wheel only write the target scroll_destnate2, and the offset follows it over later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PeldaRel.UI;
using PeldaRel;
using PeldaRel.GameFrame;


/// <summary>
/// Marked obsolete as an error, so any code that uses this class fails to compile.
/// </summary>
[Obsolete("DataDrawerWorkFlow", true)]
class DataCompareModel<T>
{
    public List<T> DataSource;
    public float panelHeight = 250;
    public float spacing = 10;
    public float itemheight = 25;
    public List<T> GetDisplayRangeItems(float offset)
    {
        if (DataSource == null || DataSource.Count == 0)
        {
            return new List<T>();
        }
        var skitem = itemheight + spacing;
        var one_screen = (int)(itemheight / skitem) + 2;
        var handlephysic = ((int)(offset / skitem)) - 1;
        if (handlephysic < 0) handlephysic = 0;
        var handlehight = handlephysic + one_screen;
        if (handlehight >= DataSource.Count) handlehight = DataSource.Count - 1;
        var settingCount = handlehight - handlephysic;
        if (settingCount <= 0) return new List<T>();
        var listdata = new List<T>();
        for (int i = 0; i < settingCount; i++)
        {
            listdata.Add(DataSource[handlephysic + i]);
        }
        return listdata;
    }
}

public class DataDrawerWorkFlow<Tvalue, TDrawItem> where TDrawItem : MonoBehaviour, IObjPoolObjectIndexable<Tvalue>
{
    public List<Tvalue> assets = new List<Tvalue>();

    public float itemSpacing = 10;

    private float itemHeight = 32;
    private int maxCount = 10;
    private float containerHeight = 250;


    private Action<TDrawItem> OnDrawNew;
    private TDrawItem Prefab;
    private Scrollbar panelScrollbar;
    private DataStrcu<TDrawItem> ds;

    public bool pointerStay;

    public DataDrawerWorkFlow(TDrawItem prefab, Scrollbar scrollbar, Action<TDrawItem> onNewCallback)
    {
        this.Prefab = prefab;
        this.panelScrollbar = scrollbar;
        this.OnDrawNew = onNewCallback;

        this.Prefab.gameObject.SetActive(false);
        ds = new DataStrcu<TDrawItem>();
        ds.prefab = Prefab;

        panelScrollbar.onValueChanged.AddListener(scrollvalueChanged);

        itemHeight = (Prefab.transform as RectTransform).rect.height;
        var parentRectTrans = Prefab.transform.parent as RectTransform;
        containerHeight = parentRectTrans.rect.height;

        // This is the number of rows that fit in the container plus two spare. For example,
        // container 250, item 32 and spacing 10 give 260 / 42 = 6, so at most 8 items.
        maxCount = (int)((containerHeight + itemSpacing) / (itemHeight + itemSpacing)) + 2;
    }
    float scroll_readvalue;
    float scroll_destnate;
    float scroll_destnate2;
    float Scrollable;

    private void scrollvalueChanged(float scrollValue)
    {
        // Scrollbar values run from 0 to 1, and multiplying by Scrollable turns one into a pixel
        // target. For example, 0.5 with 590 scrollable gives 295.
        if (scroll_readvalue == scrollValue)
            return;
        scroll_readvalue = scrollValue;
        scroll_destnate2 = scrollValue * Scrollable;
    }

    private float offset = 0;

    /// <summary>
    /// 更新列表
    /// </summary>
    public void UpdateListView()
    {
        //1.计算需要显示的内容
        var total = assets.Count;
        var maxPanelHeight = total * (itemHeight + itemSpacing);

        //2.设置滚动条
        var scrollable = GetPanelProperties(maxPanelHeight);
        //滚动
        ScrollPanel(scrollable);
        // Easing happens in two stages per call: the intermediate target moves 12.5 % and the
        // offset 22.5 % of the remaining gap. For example, a target of 100 from rest gives 12.5,
        // then an offset of about 2.8.
        scroll_destnate = Mathf.Lerp(scroll_destnate, scroll_destnate2, 0.125f);
        offset = Mathf.Lerp(offset, scroll_destnate, 0.225f);
        // This is the first visible index; for example, offset 100 with rows of 42 gives 2. The
        // end is exclusive and capped at the data count.
        var start = (int)(offset / (itemHeight + itemSpacing));
        var end = start + maxCount;
        end = Mathf.Min(end, total);        

        //3.生成真正的游戏对象

        //3.1 对于被删掉的列表项, 可以重置它的对象信息
        //3.1 如果缓冲池中有对应的列表项 , 那么更新这个列表项
        //3.2 否则, 新建列表项 , 然后更新分配信息
        var obsolete = ds.alreadyDisplay.FindAll((i)=>i.DataIndex < start || i.DataIndex >= end);
        // Obsolete items are pushed back to the free stack before new items are requested.
        ClearObsoleteItems(obsolete);

        AppendNewItems(start, end);

        //4. 更新位置
        RefreshItems();
    }

    /// <summary>
    /// 更新列表项的位置
    /// </summary>
    private void RefreshItems()
    {
        foreach (var li in ds.alreadyDisplay)
        {
            // Each item sits at the offset minus its row start. For example, offset 100, index 3
            // and rows of 42 give y = -26.
            var realOffset = this.offset - (itemHeight + itemSpacing) * li.DataIndex;

            var pos = Vector2.up * realOffset;

            li.UpdateLocation(pos);
        }
    }

    private void AppendNewItems(int start, int end)
    {
        var index = ds.alreadyDisplay.ConvertAll(i => i.DataIndex);
        if (start < 0) start = 0;
        for (int j = start; j < end; j++)
        {
            // index is a snapshot taken before the loop. Existing items get their data set again
            // on every call, so changes in assets show up.
            if (index.Contains(j))
            {
                var existsItem = GetDisplayedAt(j);
                if (existsItem != null)
                {
                    existsItem.SetData(assets[j]);
                }
            }
            else
            {
                var pi = ds.GetT();
                ds.alreadyDisplay.Add(pi);
                pi.Prepare();
                pi.SetData(assets[j]);
                // The callback runs before DataIndex is assigned, so it sees the index the pooled
                // object held before.
                this.OnDrawNew(pi);
                pi.DataIndex = j;
            }
        }
    }

    private TDrawItem GetDisplayedAt(int index)
    {
        return ds.alreadyDisplay.Where(d => d.DataIndex == index).FirstOrDefault();
    }

    private void ClearObsoleteItems(List<TDrawItem> obsolete)
    {
        foreach (var o in obsolete)
        {
            ds.alreadyDisplay.Remove(o);
            o.Recycle();

            ds.freeToUse.Push(o);
        }
    }

    private float GetPanelProperties(float maxPanelHeight)
    {

        // Content taller than the container can scroll by the difference. For example, 20 rows of
        // 42 give 840 - 250 = 590 and a bar size of about 0.30. Otherwise the bar is hidden and
        // the target is reset to 0.
        var scrollable = maxPanelHeight - (containerHeight);
        this.Scrollable = scrollable;
        panelScrollbar.gameObject.SetActive(scrollable > 0);
        if (this.Scrollable > 0)
        {
            panelScrollbar.size = containerHeight / maxPanelHeight;
        }
        else
        {
            this.scroll_destnate2 = 0;
        }
        return scrollable;
    }

    private void ScrollPanel(float scrollable)
    {

        if (this.pointerStay
                                && scrollable > 0)
        {

            var unit = 20f;
            var mouseWheel = - UserInputUtility.GetMouseWheel();
            if (mouseWheel != 0)
            {
                // The wheel is inverted and scaled by 35 * 20 = 700 pixels per unit, and the new
                // target is written back to the scrollbar as a 0 to 1 value. The target is clamped
                // to 0..scrollable only on calls with no wheel input.
                scroll_destnate2 += 35 * mouseWheel * unit;
                scroll_readvalue = panelScrollbar.value = scroll_destnate2 / Scrollable;
            }
            else
            {
                scroll_destnate2 = Mathf.Clamp(scroll_destnate2, 0, scrollable);
            }
        }
    }
}

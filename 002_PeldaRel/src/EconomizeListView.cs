/*
 * Shows a long subtitle list by building views only for entries that overlap the visible area.
 * Refresh first lays every entry out on a hidden measuring item, which gives each entry a Y offset
 * and sums the total height with padding. UpdateItems then turns the 0..1 progress into a pixel
 * offset and filters the entries inside the window, and CreateItems and DrawItemsData resize the
 * pool-backed view list and place the views. Start must load the prefab map before the first
 * SetDatas, because layout reads it.
 */
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityGUIFramework.Essential;
using PeldaRel;
using PeldaRel.UI.Subtitles;

/// <summary>
/// 节省开销的ListView
/// </summary>
public class EconomizeListView : Interactable
{
    [SerializeField]
    private RectTransform prefab;

    [SerializeField]
    private RectTransform content;


    public float AllHeight
    {
        get
        {
            return allHeight;
        }
    }
    public float ShowHeight
    {
        get
        {
            return Rect.rect.height;
        }
    }
    [SerializeField]
    private int padding = 10;


    [SerializeField]
    private float progressNum = 0;  //比例
    [SerializeField]
    private int progressPx = 0;     //像素
    private Dictionary<string, Stack<SubtitleItem>> pool = new Dictionary<string, Stack<SubtitleItem>>();
    private Dictionary<string, SubtitleItem> prefabMaps = new Dictionary<string, SubtitleItem>();

    public float Progress { get => progressNum; set { progressNum = value; UpdateItems(); } }

    [SerializeField]
    private List<string> contents;
    private List<SubtitleItemData> datas;
    private List<SubtitleItem> showItems = new List<SubtitleItem>();
    private SubtitleItem item;
    private SubtitleItem updataItem;
    private float allHeight = 0;

    protected override void Start()
    {
        UIMgr.Init();
        ResMgr.Init();
        InitMaps();
        InitPool();
        SetDatas(contents);
    }

    private void InitMaps()
    {
        SubtitleItem prefab = UIMgr.Load<SubtitleItem>(this.prefab);
        prefabMaps.Add("SubtitlesItem", prefab);
    }
    private void InitPool()
    {
        pool.Add("SubtitlesItem", new Stack<SubtitleItem>());
    }
    /// <summary>
    /// Copies the array into a new list. The list overload below keeps the caller's own list, and
    /// layout rewrites the Y of those same entries.
    /// </summary>
    public void SetDatas(SubtitleItemData[] datas)
    {
        List<SubtitleItemData> list = new List<SubtitleItemData>();
        foreach (var item in datas)
        {
            list.Add(item);
        }
        this.datas = list;
        Refresh();
    }
    public void SetDatas(List<SubtitleItemData> datas)
    {
        this.datas = datas;
        Refresh();
    }
    public void SetDatas(List<string> datas)
    {
        List<SubtitleItemData> list = new List<SubtitleItemData>();
        foreach (var item in datas)
        {
            SubtitleItemData subtitleItemData = new SubtitleItemData();
            subtitleItemData.Text = item;
            list.Add(subtitleItemData);
        }
        this.datas = list;
        Refresh();
    }

    float CurrentY;
    public void OverlayProgressPx(int value)
    {
        progressPx += value;
        // Clamps the running offset to 0..AllHeight-ShowHeight and then turns it into a ratio.
        // With heights 1000 and 400, an offset of 250 plus 100 gives 350 and a progress of
        // 350/600.
        progressPx = progressPx < 0 ? 0 : progressPx > (AllHeight - ShowHeight) ?(int)(AllHeight - ShowHeight) : progressPx;
        Progress = progressPx / (AllHeight - ShowHeight);
    }
   
    private void Refresh()
    {
        UpdataDatas();
        UpdateItems();

        EvravelDebug.TODO("可减少数据刷新多计算的数据量");
    }

    private void UpdateItems()
    {
        List<SubtitleItemData> items = new List<SubtitleItemData>();
        // Scrolling applies only when the content is taller than the view; otherwise the window
        // starts at 0 and progress is left as it was set.
        if (AllHeight > Rect.rect.height)
        {
            progressNum = progressNum < 0 ? 0 : progressNum > 1 ? 1 : progressNum;
            int max = (int)(AllHeight - Rect.rect.height);
            progressPx = (int)(progressNum * max);
            CurrentY = progressPx;
        }
        else
        {
            CurrentY = 0;
        }
        if (datas!=null) {
            foreach (var item in datas)
            {
                // Keeps entries that overlap [CurrentY, CurrentY + view height). With CurrentY 300
                // and a view of 400, an entry at Y 250 with height 60 is kept, and one at Y 700 is
                // not.
                if (item.Y + item.Height > CurrentY)
                {
                    if (item.Y < CurrentY + Rect.rect.height)
                    {
                        items.Add(item);
                    }
                }
            }
        }
        CreateItems(items);
    }
    private void CreateItems(List<SubtitleItemData> datas)
    {
        // Surplus views are taken from the end, hidden and pushed to the pool, and missing ones
        // come from the pool or a new instance. Views are then rebound by index, so a given view
        // can show a different entry after each refresh.
        if (showItems.Count >= datas.Count)
        {
            for (int i = showItems.Count - 1; i >= datas.Count; i--)
            {
                SubtitleItem removed = showItems[i];
                pool["SubtitlesItem"].Push(removed);
                removed.gameObject.SetActive(false);
                showItems.RemoveAt(i);
            }
        }
        else if (showItems.Count < datas.Count)
        {
            for (int i = showItems.Count; i < datas.Count; i++)
            {
                item = GetSubtitleItem();
                item.gameObject.SetActive(true);
                showItems.Add(item);
            }
        }
        DrawItemsData(datas);
    }

    private void DrawItemsData(List<SubtitleItemData> datas)
    {
        float x , y;
        for (int i = 0; i < datas.Count; i++)
        {
            showItems[i].SetDate(datas[i]);
            // Positions are in world space, offset downward from the measuring item. With the
            // measuring item at y 500, an entry at Y 350 and CurrentY 300, the view goes to y 450.
            x = updataItem.Rect.position.x;
            y = updataItem.Rect.position.y - (datas[i].Y - CurrentY);
            showItems[i].Rect.position = new Vector2(x, y);

        }
    }

    private SubtitleItem GetSubtitleItem()
    {
        // Pops a pooled view if one is waiting; otherwise clones the loaded prefab under content.
        if (pool.Count > 0)
        {
            if (pool["SubtitlesItem"].Count > 0)
            {
                return pool["SubtitlesItem"].Pop();
            }
        }
        return Instantiate(prefabMaps["SubtitlesItem"], content);
    }

    private void UpdataDatas()
    {
        allHeight = 0;
        // The measuring item is created once, as a child of the prefab transform, and reused
        // afterwards.
        if (updataItem == null)
        {
            SubtitleItem prefab = prefabMaps["SubtitlesItem"];
            SubtitleItem item = Instantiate(prefab, this.prefab);
            updataItem = item;
        }
        foreach (var v in datas)
        {
            // v.Height is read right after SetDate(v) on the measuring item. Heights 40 and 60
            // with padding 10 give Y offsets of 0 and 50 and a total of 120, because padding is
            // also added after the last entry.
            updataItem.SetDate(v);
            v.Y = AllHeight;
            allHeight += v.Height + padding;
        }
        print(AllHeight);
    }
}

public class SubtitleItemData
{
    public float Y;
    public int Height;
    public string Text;
    public float StartTime;
    public float Duration;
    public bool HasSpeech;
    public bool isEnd;
}

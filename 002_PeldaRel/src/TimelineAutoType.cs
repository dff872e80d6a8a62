/*
 * A timeline row that shows clip ranges as pooled TimelineAutoTypeClip views and passes playback
 * calls on to assignable delegates. DrawClip takes a view from the DataStruct pool and fills it
 * with the range, text, icon, properties provider and an optional colour; on first use it hands
 * the serialized prefab to the pool. Delete passes the clip's range to the handler set by
 * SetHandler and returns the view to the pool. Release ends a content edit running on any
 * displayed view. Prepare, QuitPlay and Seek only invoke onPrepare, onQuitPlay and onSeek when
 * those are set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using PeldaRel;
using PeldaRel.Timelines;

using static PeldaRelEditor;

using ExAsset;

using QualaDex.Serializable;

public class TimelineAutoType : TimeLineGUISample, IPlayableObject
{
    [SerializeField]
    private static ColorProfile colorProfile;
    public static ColorProfile Colors 
    {
        get
        {
            // Loaded on first access and then cached for every instance, since the field is
            // static.
            if (colorProfile == null)
            {
                colorProfile = PeldaRel.ResMgr.Load<ColorProfile>("_cpf_02");
            }
            return colorProfile;
        }
    }

    class DataStruct : UIPanelDataStruct<TimelineAutoTypeClip>
    {
    }
    DataStruct ds = new DataStruct();

    [Header("自动类型行内容")]
    [SerializeField]
    private TimelineAutoTypeClip prefab;

    [SerializeField]
    private Button addButton;

    [SerializeField]
    private InputField titleInputField;

    private TimelineAutoTypeClipHandler handler;
    internal virtual bool UseAddButton { get; set; }

    private void Start()
    {
        // 给新创建的时间轴一个ID
        timelineID = (int)(System.DateTime.Now.Ticks % int.MaxValue);

        if (UseAddButton)
        {
            addButton.onClick.AddListener(addClickButtonClicked);
        }
        else
        {
            addButton?.gameObject.SetActive(false);
        }

        mediatorName = string.Format("TimelineAutoType_{0}", System.DateTime.Now.Ticks);
    }

    private void OnDestroy()
    {
    }

    internal void Delete(TimelineAutoTypeClip clip)
    {
        // Without a handler nothing happens: the view stays displayed and is not returned to the
        // pool.
        if (handler != null)
        {
            handler.Delete(clip.Clip);
            // The view leaves the displayed list and is recycled before it is pushed onto
            // freeToUse, so it is never in both collections at once.
            ds.alreadyDisplay.Remove(clip);
            clip.Recycle();
            ds.freeToUse.Push(clip);
        }
    }

    protected virtual void addClickButtonClicked()
    {
    }

    public void SetTitle(string title)
    {
        titleInputField.text = title;
    }

    public void DrawClip(ClipRange clip, string text="", Sprite icon=null, Color custom = default(Color), IPropertiesProvider properties=null)
    {
        // ds.prefab doubles as the initialised marker; RunInit also deactivates the template
        // object itself.
        if (ds.prefab == null) RunInit();

        var one = ds.GetT();
        ds.alreadyDisplay.Add(one);
        one.Prepare();
        one.SetParent(this);
        one.SetItem(clip);
        one.SetText(text);
        one.SetIcon(icon);
        one.SetPropertiesProvider(properties);
        // The colour is applied only when its alpha exceeds 0.2. The default Color has alpha 0, so
        // leaving custom out keeps the view's existing colour.
        if (custom.a > 0.2f)
        one.SetMainColor(custom);
    }

    internal void Clear()
    {
        ds.ClearAlreadyDisplay();
    }

    internal void SetHandler(TimelineAutoTypeClipHandler handler)
    {
        this.handler = handler;
    }

    void RunInit()
    {
        ds.prefab = prefab;
        prefab.gameObject.SetActive(false);
    }

    internal void Release()
    {
        foreach (var one in ds.alreadyDisplay)
        {
            if (one.IsCurrentEdit)
            {
                ContentEditor.Singleton.UnEdit();
                // Stops at the first view under edit, so UnEdit on the shared ContentEditor is
                // called at most once.
                break;
            }
        }
    }

    public string mediatorName { get; set; }

    void UpdateChildren()
    {
        foreach (var one in ds.alreadyDisplay)
        {
            one.Refresh();
        }
    }

    public void Prepare()
    {
        onPrepare?.Invoke();
    }

    public void QuitPlay()
    {
        onQuitPlay?.Invoke();
    }

    public Action onPrepare;
    public Action onQuitPlay;

    public void Seek(float time)
    {
        onSeek?.Invoke(time);
    }

    public Action<float> onSeek;
    public Action onFlush;

    public void SendNotification(string name, object data)
    {
    }
}

/*
 * Rebuilds a list of subtitle rows from SubtitlePlayer.Srt. Refresh and ReDraw only set a dirty
 * flag, so several requests in one frame give one rebuild on the next Update. The rebuild sorts
 * subtitles by start, numbers them from 1, and fills a pooled row for each with its text and the
 * window from the previous end to the next start. It then marks the child grid layout dirty and
 * shows an empty-list hint when no row was drawn.
 */
using CalraRio;

using System;


using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 2023.5.12.0 本可视化组件的关键逻辑，和数据源编写，即代表了项目中字幕数据存储的关键.
/// 基本的数据结构本质上是预写略的HTML文档+字体效果的修饰词。
/// </summary>
public class HiePropertties_SubtitleDrawer : MonoBehaviour
{

    public const float minimalTimeSpan = 0.25f;

    [SerializeField]
    private HiePropertties_SubtitleDrawerClip prefab;

    private dataStruct ds;

    [SerializeField]
    private RectTransform emptyListTips;

    private GridLayoutCustom layoutManager;

    /// <summary>
    /// Falls back to the first row component among children, inactive ones included, then hides it
    /// so the template never shows as a row; setting the flag makes the first Update build the
    /// list.
    /// </summary>
    void Start()
    {

        if(!prefab) prefab = GetComponentInChildren<HiePropertties_SubtitleDrawerClip>(true);

        ds = new dataStruct();
        ds.prefab = prefab;

        prefab.gameObject.SetActive(false);

        isDirty = true;
    }

    private bool isDirty;
    void Update()
    {
        if (isDirty)
        {
            refresh();
        }
    }

    internal void Refresh()
    {
        ReDraw();
    }

    private void refresh()
    {
        if (!ds?.prefab) return;
        // The flag is cleared before the null check, so a missing Srt does not retry every frame;
        // a later ReDraw is needed.
        isDirty = false;
        var srt = SubtitlePlayer.Srt;
        if (srt == null) return;
        var subtitles = srt.list;
        // Sorts the player's own list in place, so the new order is kept there too.
        subtitles.Sort(sortSrtParamByTime);
        var length = subtitles.Count;
        ds.ClearAlreadyDisplay();
        if (length > 0)
        {
            for (int i = 0; i < length; i++) { subtitles[i].index = i + 1; }

            var current = subtitles[0];
            float time_min = Player.CaptureMaxLength;
            float time_max = 0;
            if (length > 1) time_min = subtitles[1].start;
            var clip = ds.GetT();
            DrawClip(current, clip, time_max, time_min);

            // For subtitles A 0–2, B 3–5, C 6–8, A gets bounds 0..3, B 2..6 and C 5..65535; a
            // single subtitle gets 0..Player.CaptureMaxLength.
            if (length > 1)
            {
                for (int i = 1; i < (length - 1); i++)
                {
                    var prev_cp = subtitles[i - 1];
                    var mycp = subtitles[i];
                    var next_cp = subtitles[i + 1];
                    time_max = prev_cp.end;
                    time_min = next_cp.start;
                    DrawClip(mycp, ds.GetT(), time_max, time_min);
                }

                var last_cp = subtitles[subtitles.Count - 1];
                time_max = subtitles[subtitles.Count - 2].end;
                time_min = ushort.MaxValue;
                DrawClip(last_cp, ds.GetT(), time_max, time_min);
            }
        }


        if (!layoutManager) layoutManager = GetComponentInChildren<GridLayoutCustom>();
        layoutManager?.SetDirty();

        emptyListTips.gameObject.SetActive(ds.alreadyDisplay.Count == 0);
    }


    internal void SendCreateNewAnInput()
    {

    }

    private void DrawClip(Subtitle subtitle, HiePropertties_SubtitleDrawerClip clip, float tmin, float tmax)
    {
        ds.alreadyDisplay.Add(clip);
        clip.Prepare();
        clip.SetParagraph(subtitle);
        clip.SetTimeClamp(tmin, tmax);
    }

    private class dataStruct : UIPanelDataStruct<HiePropertties_SubtitleDrawerClip> { }


    internal static void Error(string v)
    {
        Debug.LogError(v);
    }

    internal void ReDraw()
    {
        isDirty = true;
    }

    private int sortSrtParamClipByTime(HiePropertties_SubtitleDrawerClip x, HiePropertties_SubtitleDrawerClip y)
    {
        return x.reference.index.CompareTo(y.reference.index);
    }

    private int sortSrtParamByTime(Subtitle x, Subtitle y)
    {
        return x.start.CompareTo(y.start);
    }
}

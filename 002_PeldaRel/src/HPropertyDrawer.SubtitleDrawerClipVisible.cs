/*
 * Ties a subtitle row's layout visibility to whether it holds a subtitle, and its sort order to
 * the subtitle's 1-based index.
 */
using UnityEngine;

public class HiePropertties_SubtitleDrawerClipVisible : GridLayoutChildVisibleController
{
    private HiePropertties_SubtitleDrawerClip element;

    public override bool Visible => element.reference != null;
    public override int SortIndex => SubtitleIndex;

    public int SubtitleIndex { get; internal set; }

    internal void Init(HiePropertties_SubtitleDrawerClip element)
    {
        this.element = element;
    }
}

/*
 * Builds the subtitle track's context menu. The first entry shows the pointer time, and the second
 * creates a subtitle clip at that time. The time is stored when the menu is built, not when the
 * entry is clicked.
 */
using System.Collections.Generic;

using UnityEngine;

using PeldaRel.EditorUI;
using PeldaRel.Timelines;
using PeldaRel.UI;

using static PeldaRelEditor;

namespace PeldaRel
{
    class TimelineSubtitleUI : TimelineUI
    {
        public const string GenericContentType = "TimelineSubtitle";

        float markedTime;
        public override IEnumerable<popupmenudata> GetMenu()
        {
            markedTime = Player.PointerRepresentTime;
            return new[]
            {
                new popupmenudata{txt="当前时间"+markedTime.ToString("F")},
                new popupmenudata{txt="创建字幕片段", action=CreateSubtitleClip}
            };
        }

        private void CreateSubtitleClip()
        {
            Editor.Subtitles.CreateSubtitleAtTime(markedTime);
        }

    }
}

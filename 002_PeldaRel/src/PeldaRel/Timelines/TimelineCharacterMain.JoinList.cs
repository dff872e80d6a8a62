using System.Collections.Generic;

namespace PeldaRel.Timelines
{
    internal partial class TimelineCharacterMain
    {
        /// <summary>
        /// Adds the range to the summary list: summary clips it overlaps or touches are combined
        /// with it into one, otherwise it becomes a new summary clip.
        /// </summary>
        void JoinList(ClipRange range, List<_CharacterMainDescClip> list)
        {
            var joined = new _CharacterMainDescClip { start = range.start, end = range.end };
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var clip = list[i];
                if (clip.start <= joined.end && joined.start <= clip.end)
                {
                    joined = CombineClip(joined, clip);
                    list.RemoveAt(i);
                }
            }
            list.Add(joined);
        }
    }
}

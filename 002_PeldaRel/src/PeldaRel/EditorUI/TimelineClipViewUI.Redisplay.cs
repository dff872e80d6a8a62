using System.Collections.Generic;
using System.Linq;
using PeldaRel.Timelines;

namespace PeldaRel.EditorUI
{
    public partial class TimelineClipViewUI
    {
        /// <summary>
        /// Brings the drawn clip UIs in line with the clips the timeline needs drawn: UIs of clips
        /// no longer needed go back to the pool, new clips get a UI, and every drawn UI takes the
        /// current offset.
        /// </summary>
        void RedisplayItemsMapRes()
        {
            isDirty = false;
            List<TimelineClip> needed = timeline.ComputeNeedToDrawItem();
            var neededIds = new HashSet<long>(needed.Select(clip => clip.uid));

            clearNeedsToRemoveItems(drawnMap.Keys.Where(id => !neededIds.Contains(id)).ToList());
            appendItems(needed.Where(clip => !drawnMap.ContainsKey(clip.uid)).ToList());
            updateAlreadyDisplyedItems();
        }
    }
}

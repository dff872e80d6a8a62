using System.Collections.Generic;

namespace PeldaRel.Timelines
{
    /// <summary>
    /// A group of timelines that the timeline system shows in place of the main list while it is
    /// popped up.
    /// </summary>
    public interface ITimelinePopup
    {
        List<Timeline> ListTimelines();
    }
}

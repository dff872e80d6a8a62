/*
 * Adds nothing to TimelineUI beyond tying a subclass to a Track type T.
 */
using PeldaRel.Timelines;

namespace PeldaRel.EditorUI
{
    public abstract class TimelineUI<T> : TimelineUI where T : Track
    {
    }
}

/*
 * Unity event type that passes a KnownTimelineFeatures value to its listeners.
 */
using UnityEngine.Events;

namespace PeldaRel.EditorUI
{
    public class UnityTimelineCheckEvent : UnityEvent<KnownTimelineFeatures>
    {
    }
}

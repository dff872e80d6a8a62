/*
 * Holds the content-type key used by particle timeline clip views.
 */
namespace PeldaRel.EditorUI
{
    public class TimelineParticleUI : TimelineUI
    {
        public const string GenericContentType = "TimelineParticleClipUI";
    }
}

/*
 * Data types for animation clips: AnimationInfo carries descriptive strings, and AnimateInfoClip
 * extends ClipRange with parameters and one AnimationInfo.
 */
namespace PeldaRel
{
    public class AnimateInfoClip : ClipRange
    {
        public string[] Parameters;
        public AnimationInfo AnimationInfo;
        /// <summary>
        /// Converts to true for any non-null clip, so a clip can be tested directly in a condition.
        /// </summary>
        public static implicit operator bool(AnimateInfoClip input)
        {
            return input != null;
        }
    }
    public class AnimationInfo
    {
        public string Name;
        public string Icon;
        public string Type;
        /// <summary>
        /// 更加直观地描述其功能
        /// </summary>
        public string[] Keywords;
        public string Class;
    }
}

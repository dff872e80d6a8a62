using UnityEngine;
using UnityEngine.UI;

namespace UnityGUIFramework.Core
{
    public class UGUILayoutOption
    {
        /// <summary>
        /// Values 0 to 8 run in row-major order from top-left; none is -1.
        /// </summary>
        public enum Align
        {
            none = -1,
            topleft = 0,
            top,
            topright,
            midleft,
            mid,
            midright,
            lowleft,
            low,
            lowright
        }

        public virtual void Apply(UGUIElement element) { }
    }
}

/*
 * Stacks a dividing rule and the scrollable timeline centre, in that order, inside one layout that
 * has no options.
 */
using UnityGUIFramework.Core;

using PeldaRel.UI;

namespace PeldaRel.EditorUI {
    public class TimelineBody : UGUILayout {
        TimelineDividingRule rule;
        TimelineCenter center;

        public TimelineBody(string name) : base(name, GetOptions()) {
            rule = new TimelineDividingRule();
            center = new TimelineCenter();

            AddElements(rule);
            AddElements(center);
        }

        private static UGUILayoutOption[] GetOptions() {
            return new UGUILayoutOption[] { };
        }
    }
}

/*
 * Lays out the timeline editor panel. The constructor creates the title container, the timeline
 * body and the editor UI as children. After the base layout pass, AfterCheckUI pins the title to a
 * 56-pixel strip at the top and pads the body by the same 56 so it begins below the title.
 */
using System.Collections;
using UnityGUIFramework.Core;
using PeldaRel.UI;

namespace PeldaRel.EditorUI
{
    internal class TimelinePanel : EditorPanel
    {
        private TitleContainer titleContainer;
        private TimelineBody timelineBody;
        private TimelineEditorUI timelineEditorUI;
        public TimelinePanel(string name, UGUILayoutOption layoutControl) : base(name, layoutControl)
        {
            titleContainer = new TitleContainer("Title Container");
            timelineBody = new TimelineBody("Timeline Body");
            timelineEditorUI = new TimelineEditorUI("Timeline Editor UI");
            AddElements(titleContainer, timelineBody,timelineEditorUI);
        }
         protected override IEnumerator CreateElements()
        {
            yield return base.CreateElements();
        }

        protected override IEnumerator AfterCheckUI()
        {
            // Both options use this value, so changing it for one and not the other makes the
            // title and body overlap or leave a gap.
            int top = 56;
            UGUILayoutOptions
            .Height(top, UGUILayoutOption.Align.top)
            .Apply(titleContainer);
            UGUILayoutOptions
            .Padding(0, 0, top, 5)
            .Apply(timelineBody);

            yield return null;
        }
    }
}

/*
 * A layout wrapper that creates a DropDownPanelUI and stores it as both Element and Panel. It
 * applies the options, then runs Init to give the panel its own top-most canvas. isFocused
 * forwards to the panel and reads false before it exists.
 */
using System.Collections;
using UnityGUIFramework.Core;

namespace PeldaRel.UI
{
    public class DropDownPanel : UGUILayout
    {
        public DropDownPanelUI Panel;

        public bool isFocused
        {
            get { return Panel && Panel.isFocused; }
            set
            {
                if (Panel)
                {
                    Panel.isFocused = value;
                }
            }
        }
        protected override IEnumerator CreateElements()
        {
            Element = Panel = CreateBlankInstance<DropDownPanelUI>();
            UpdateGUIOptions();
            Panel.Init();
            yield return NOD();
        }
    }
}

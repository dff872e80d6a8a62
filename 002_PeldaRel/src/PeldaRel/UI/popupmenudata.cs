using System;
using UnityEngine;

namespace PeldaRel.UI
{
    /// <summary>
    /// One entry of the right-click popup menu: its text, icon, order and click action. An entry
    /// without action, or disabled, is shown greyed.
    /// </summary>
    public class popupmenudata
    {
        public string txt;

        public Action action;

        public bool disabled;

        public int sortIndex;

        public Sprite sprite;
    }
}

/*
 * Plain data for one floating button: its label, icon string, click callback and availability
 * flag. The full constructor makes the button available unless told otherwise.
 */
using System;

namespace PeldaRel.UI {
    public class FloatingButtonData {
        public string text;
        public string icon;
        public Action callback;

        public bool isAvailable;

        public FloatingButtonData() { }

        public FloatingButtonData(string text,string icon, Action callback,bool isAvailable = true) {
            this.text = text;
            this.icon = icon;
            this.callback = callback;
            this.isAvailable = isAvailable;
        }
    }
}

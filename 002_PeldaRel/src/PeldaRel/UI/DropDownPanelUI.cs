/*
 * Focus is the GameObject's active state: focusing shows the popup, and unfocusing hides it.
 */
using UnityEngine;

namespace PeldaRel.UI
{
    public class DropDownPanelUI : TopMostPopup
    {
        public bool isFocused
        {
            get { return gameObject.activeInHierarchy; }
            set
            {
                gameObject.SetActive(value);
            }
        }
    }
}

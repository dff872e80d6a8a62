/*
 * Pop-up list of text style presets for HiePropertyDrawer_TextDetail. It tracks whether the
 * pointer is over it and hides itself on any click made elsewhere. Its entries come from a pool in
 * ds, and clicking one passes that entry to the drawer given by SetSource.
 */
namespace ExAsset
{
    using CalraRio;
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class PropertyPop_TextStyleSelections :MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        Font font;
        [SerializeField]
        DrawOptions ds;

        [Serializable]
        class DrawOptions : UIPanelDataStruct<PropertyPop_TextStyleSelectionsClip>
        {
            /// <summary>
            /// Every entry counts as visible.
            /// </summary>
            protected override Func<PropertyPop_TextStyleSelectionsClip, bool> checkInVisibleMethod => (obj) => true;
        }

        private void Start()
        {
            // The prefab serves as the template for pooled entries and is kept hidden.
            ds.prefab.gameObject.SetActive(false);
            CoroutineProcessor.Begin(ListAllTextPresets(), "");
        }

        /// <summary>
        /// Only waits for the end of the first frame.
        /// </summary>
        IEnumerator ListAllTextPresets()
        {
            yield return new WaitForEndOfFrame();
        }

        private void Update()
        {
            // pointerStay is maintained by the enter and exit handlers below; a click while it is
            // false closes the pop-up.
            if (!pointerStay)
            {
                if (UserInputUtility.Click)
                {
                    SetOff();
                }
            }
        }

        /// <summary>
        /// Each entry is taken from the pool, prepared, recorded as shown, given the preset along
        /// with this pop-up's font, and wired to notifyClick.
        /// </summary>
        void CreateTextPreset(ResourceContentFontPreset preset)
        {
            var t = this.ds.GetT();
            t.Prepare();
            this.ds.alreadyDisplay.Add(t);
            t.setTextPreset(preset,font);
            t.onClickNotify = this.notifyClick;
        }

        void notifyClick(PropertyPop_TextStyleSelectionsClip obj)
        {
            // SetSource must have been called first; otherwise manager is null here.
            manager.onValueChanged(obj);
        }

        internal void SetOn()
        {
            this.gameObject.SetActive(true);
        }
        internal void SetOff()
        {
            this.gameObject.SetActive(false);
        }

        bool pointerStay;
        HiePropertyDrawer_TextDetail manager;

        public void OnPointerExit(PointerEventData eventData)
        {
            pointerStay = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            pointerStay = true;
        }

        internal void SetSource(HiePropertyDrawer_TextDetail source)
        {
            this.manager = source;
        }
    }
}

/*
 * Builds a toggle element in one of three ways: from the instance GetCustomPrefab returns, from a
 * lazily created default template, or from a ToggleUI asset loaded by the prefab key. The new
 * ToggleUI is placed under the parent's RectTransform and joined to a group formed by all toggles
 * sharing that transform. After the end of the frame, the ToggleUI gets a back-reference to this
 * Toggle and the layout options are applied.
 */
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;

namespace UnityGUIFramework.Essential
{
    public class Toggle : UGUIElement
    {
        static ToggleUI m_DefaultToggle;
        /// <summary>
        /// The template is created once and cached in a static field as a loose scene object with a
        /// centred 100x24 RectTransform; each default toggle is a copy made by Instantiate.
        /// </summary>
        public static ToggleUI DefaultToggle
        {
            get
            {
                if (!m_DefaultToggle)
                {
                    var go = new GameObject("Toggle (UGUI Gramework)");
                    var rt = go.AddComponent<RectTransform>();
                    rt.anchorMin = rt.anchorMax = rt.pivot = Vector2.one * 0.5f;
                    rt.localPosition = Vector2.zero;
                    rt.localRotation = Quaternion.identity;
                    rt.localScale = Vector3.one;
                    rt.sizeDelta = new Vector2(100, 24);

                    m_DefaultToggle = go.AddComponent<ToggleUI>();

                }
                return m_DefaultToggle;
            }
        }


        string prefab;

        UGUILayoutOption[] guiOpts;
        public ToggleGroup Group
        {
            get;
            private set;
        }


        ToggleUI toggleItem;
        public ToggleUI ToggleCom
        {
            get
            {
                return toggleItem;
            }
        }
        public Toggle(string name, params UGUILayoutOption[] opts) : this(name, "", opts)
        {
        }
        /// <summary>
        /// An empty prefab key selects the default template unless GetCustomPrefab returns an
        /// instance.
        /// </summary>
        public Toggle(string name, string prefab = "", params UGUILayoutOption[] opts)
        {
            this.name = name;
            this.prefab = prefab;
            this.guiOpts = opts;
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            // Skipped when an element already exists, so repeated checks only refresh the
            // back-reference and reapply the options.
            if (!Element)
            {

                ToggleUI customPrefab = GetCustomPrefab();
                if (customPrefab != null)
                {
                    // Custom instances are activated explicitly, so a prefab stored inactive still
                    // shows.
                    toggleItem = GameObject.Instantiate(customPrefab, Parent.Rect);
                    toggleItem.gameObject.SetActive(true);
                    Element = toggleItem;
                }
                else if (string.IsNullOrEmpty(prefab))
                {

                    var go = GameObject.Instantiate(DefaultToggle, Parent.Rect);

                    Label txt = new Label("toggle label", 13, FontStyle.Normal, 1, false, TextAnchor.MiddleCenter, 
                        UnityEngine.HorizontalWrapMode.Overflow, UnityEngine.VerticalWrapMode.Truncate, null, false, true,
                        UGUILayoutOptions.Padding(0))
                    {
                        Parent = this,
                    };
                    Children.Add(txt);

                    //2.切换指示灯
                    Image check = new Image("", "toggle check");
                    // The check image was given an empty sprite key, so it loads no sprite.
                    Children.Add(check);
                    yield return txt.CheckUI();
                    yield return check.CheckUI();


                    toggleItem = go;
                    Element = toggleItem;
                }
                else
                {
                    ToggleUI toggleAsset = UguiManager.GetAsset<ToggleUI>(prefab);
                    toggleItem = GameObject.Instantiate(toggleAsset, Parent.Rect);
                    Element = toggleItem;
                }
                

                // Grouping is by parent transform: toggles instantiated under the same Parent.Rect
                // share one ToggleGroupUI.
                Group = ToggleGroup.TeamUp(toggleItem);
            }
            // UpdateInfo and the options run after the end of the frame, whether or not anything
            // was created in this call.
            yield return new WaitForEndOfFrame();
            toggleItem?.UpdateInfo(this);
            foreach(var opt in guiOpts)
            {
                opt.Apply(this);
            }
        }
        /// <summary>
        /// Override to supply a ready ToggleUI; returning null falls through to the prefab key.
        /// </summary>
        protected virtual ToggleUI GetCustomPrefab()
        {
            return null;
        }
    }
}

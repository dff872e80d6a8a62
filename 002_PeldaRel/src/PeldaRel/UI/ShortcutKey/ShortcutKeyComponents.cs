/*
 * Builds a searchable on-screen list of keyboard and mouse shortcuts from the ShortcutKeysConfig
 * asset. ShortcutKeyList adds one ShortcutKey layout per config entry. Each ShortcutKey owns a
 * ShortcutKeyCodes layout, and their checkMe coroutines later load the name prefab and one key cap
 * prefab per key code, sizing each cap to its text. SearchBox drives filtering: pressing Enter
 * while its field is focused clears the list and refills it with the entries matching the typed
 * text. UI objects are created in these coroutines, not in the constructors.
 */
using System.Collections;
using System.Collections.Generic;
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.ShortcutKey
{
    // 搜索框
    class SearchBox : UnityGUIFramework.Core.UIElement, IPointerClickHandler
    {
        /// <summary>
        /// Must be assigned by the owning code before the first Enter press, since Search uses it
        /// without a null check.
        /// </summary>
        internal ShortcutKeyList shortcutKeyList;
        
        [SerializeField] Button clearButton;
        [SerializeField] Image bgBox;
        [SerializeField] Image searchIcon;
        [SerializeField] InputField inputField;

        /// <summary>
        /// Holds the focus state seen on an earlier frame, so Enter still starts a search when that
        /// key press ends editing and clears isFocused in the same frame.
        /// </summary>
        bool selectedFlag;
        protected override void Start()
        {
            inputField.onEndEdit.AddListener(OnEndEdit);
            inputField.onValueChanged.AddListener(OnValueChanged);
            clearButton.onClick.AddListener(Clear);
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Return) && selectedFlag)
            {
                Search();
                // Reset so another search needs focus to be seen again on a later frame.
                selectedFlag = false;
            }
            else
            {
                selectedFlag = inputField.isFocused;
            }
        }

        public void OnPointerClick(PointerEventData pointerEventData)
        {
            // Shown on click and hidden again by OnEndEdit, so the box is visible only while the
            // field is being edited.
            bgBox.gameObject.SetActive(true);
        }

        void OnEndEdit(string arg0)
        {
            bgBox.gameObject.SetActive(false);
        }

        void OnValueChanged(string arg0)
        {
            // The clear button replaces the search icon while the field holds text, and the icon
            // returns when the field is emptied, including by Clear.
            if (inputField.text != "")
            {
                searchIcon.gameObject.SetActive(false);
                clearButton.gameObject.SetActive(true);
            }
            else
            {
                clearButton.gameObject.SetActive(false);
                searchIcon.gameObject.SetActive(true);
            }
        }

        void Search()
        {
            // Old rows are destroyed before the matches are added; without ClearList the results
            // would be appended below the previous rows.
            shortcutKeyList.ClearList();
            shortcutKeyList.SearchList(inputField.text);
        }

        void Clear()
        {
            // Only empties the field. The list keeps its current rows until the next search.
            inputField.text = "";
        }
    }

    [Alias(prefabName = "ShortcutKeyUI/KeyCode")]
    class ShortcutKeyCode : UnityGUIFramework.Core.UIElement
    {
        [SerializeField] RectTransform keyCode;
        [SerializeField] RectTransform background;
        [SerializeField] Text keyValue;
        [SerializeField] Image mouseButton;

        /// <summary>
        /// For mouse buttons the text is hidden and the mouse image is shown; Mouse1 and Mouse2
        /// load their own sprites, while Mouse0 keeps the prefab's sprite. Every other key gets a
        /// text label.
        /// </summary>
        internal void Initialize(List<KeyCode> keyCodes, int i)
        {
            if (keyCodes[i] == KeyCode.Mouse0 || keyCodes[i] == KeyCode.Mouse1 || keyCodes[i] == KeyCode.Mouse2)
            {
                keyValue.gameObject.SetActive(false);

                if (keyCodes[i] == KeyCode.Mouse1)
                {
                    mouseButton.sprite = ResMgr.Load<Sprite>("ShortcutKey_RightMouseButton");
                }
                else if (keyCodes[i] == KeyCode.Mouse2)
                {
                    mouseButton.sprite = ResMgr.Load<Sprite>("ShortcutKey_MiddleMouseButton");
                }
                
                mouseButton.gameObject.SetActive(true);
            }
            else if(keyCodes[i] == KeyCode.Space)
            {
                keyValue.text = "空格";
            }
            else
            {
                keyValue.text = KeycodeToString(keyCodes[i]);
            }
            
            // Sizing is deferred to a coroutine so the label's rect is read after the frame has
            // ended.
            StartCoroutine(UpdateSize());
        }

        private string KeycodeToString(KeyCode code)
        {
            // Keypad digits drop their prefix, so Keypad7 becomes "7". Left and right modifiers
            // share one label, and any other key uses its enum name, such as Return.
            switch (code)
            {
                case KeyCode.Space:
                    return "空格";

                case KeyCode.Delete:
                    return "Del";

                case KeyCode.Keypad0:
                case KeyCode.Keypad1:
                case KeyCode.Keypad2:
                case KeyCode.Keypad3:
                case KeyCode.Keypad4:
                case KeyCode.Keypad5:
                case KeyCode.Keypad6:
                case KeyCode.Keypad7:
                case KeyCode.Keypad8:
                case KeyCode.Keypad9:
                    return code.ToString().Replace("Keypad", "");
                
                case KeyCode.RightShift:
                case KeyCode.LeftShift:
                    return "Shift";
                
                case KeyCode.RightControl:
                case KeyCode.LeftControl:
                    return "Ctrl";
                
                case KeyCode.RightAlt:
                case KeyCode.LeftAlt:
                    return "Alt";
                
                default:
                    return code.ToString();
            }
        }
        
        IEnumerator UpdateSize()
        {
            yield return new WaitForEndOfFrame();
            var width = keyValue.GetComponent<RectTransform>().rect.width;

            // Caps are at least 26 px wide, and wider text gets 10 px of padding. A 40 px label
            // gives a 50 px cap; a 12 px label stays at 26.
            if (width < 26)
            {
                keyCode.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 26);
                background.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 26);
            }
            else
            {
                keyCode.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width + 10);
                background.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width + 10);
            }
        }
    }

    class ShortcutKeyCodes : UGUILayout
    {
        private string keyName;
        private List<KeyCode> keyCodes;
        
        public ShortcutKeyCodes(string keyName, List<KeyCode> keyCodes, params UGUILayoutOption[] options) : base(keyName, options)
        {
            this.keyName = keyName;
            this.keyCodes = keyCodes;
        }
        
        protected override IEnumerator checkMe()
        {
            yield return base.checkMe();

            // Runs after base.checkMe so that Element exists. The row is anchored to the
            // left-middle of its parent, 224 px to the right, and is 26 px tall before the key
            // caps are added under it.
            Element.Rect.anchoredPosition = new Vector2(224, 0);
            Element.Rect.anchorMin = Element.Rect.anchorMax = new Vector2(0f,.5f);
            Element.Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 26);
            
            CreateControl();
        }
        
        internal void CreateControl()
        {
            for (int i = 0; i < keyCodes.Count; i++)
            {
                // Creates one cap per key code, parented to this layout's rect and marked for auto
                // layout so that the options given by ShortcutKey place it.
                var ctrl = UIMgr.Load<ShortcutKeyCode>(Element.Rect);
                UGUILayoutOptions.MarkAsAutoLayoutElement(ctrl);

                ctrl.Initialize(keyCodes, i);
            }
        }
    }

    class ShortcutKey : UGUILayout
    {
        private string keyName;
        private List<KeyCode> keyCodes;
        
        public ShortcutKey(string keyName, List<KeyCode> keyCodes)
        {
            this.keyName = keyName;
            this.keyCodes = keyCodes;
            
            InitializeList();
        }

        private void InitializeList()
        {
            // The key caps live in a nested child layout; the constructor only records data and
            // builds this tree.
            ShortcutKeyCodes keyCodesLayout = new ShortcutKeyCodes("Key Codes", keyCodes, UGUILayoutOptions.AutoLayoutHorizon(2, AutoLayoutAlign.Center));
            
            AddElements(keyCodesLayout);
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            
            // The Element check stops repeated checkMe runs from loading a second name component.
            // The component is parented to the parent layout's rect and starts at x -2000 before
            // it is marked for auto layout.
            if (Element == null)
            {
                ShortcutKeyCom keyComponent = UIMgr.Load<ShortcutKeyCom>(Parent.Rect);
                Element = keyComponent;
                Element.Rect.anchoredPosition = new Vector2(-2000, 0);
                
                keyComponent.Initialize(keyName, keyCodes);
                UGUILayoutOptions.MarkAsAutoLayoutElement(Element);
            }
        }
    }

    [Alias(prefabName = "ShortcutKeyUI/ShortcutKey")]
    class ShortcutKeyCom : UnityGUIFramework.Core.UIElement
    {
        [SerializeField] Text keyName;
        
        private List<KeyCode> keyCodes;

        internal void Initialize(string keyName, List<KeyCode> keyCodes)
        {
            this.keyName.text = keyName;
            this.keyCodes = keyCodes;

            var preset = AM3D.program.App.Setting.Get<UGUITextPreset>("ShortcutKeyTextStyle");
            // The text preset comes from app settings and is applied to the name label after its
            // text is set.
            preset.ApplyTo(this.keyName);
        }
    }
    
    class ShortcutKeyList : UGUILayout
    {
        internal RectTransform parent;
        
        internal RectTransform noResult;
        
        public ShortcutKeyList(string name, params UGUILayoutOption[] options) : base(name, options)
        {
            InitializeComponents();
        }
        
        //实例化所有的快捷键
        private void InitializeComponents()
        {
            var listConfig = ResMgr.Load<ShortcutKeysConfig>("Profile/ShortcutKeyConfig");

            foreach (var t in listConfig.ShortcutKeyConfigs)
            {
                ShortcutKey element = new ShortcutKey(t.KeyName, t.KeyCodes);
                AddElements(element);
            }
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            // The root is created only once, and parent must be set before this runs. The root
            // stretches to fill parent with zero offsets before UpdateGUIOptions is called.
            if (Element != null)
                yield break;

            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.AddComponent<RectTransform>();
            Element = go.AddComponent<UILayout>();
            Element.Rect.anchorMin = Vector2.zero;
            Element.Rect.anchorMax = Vector2.one;
            Element.Rect.offsetMin = Element.Rect.offsetMax = Vector2.zero;

            UpdateGUIOptions();
        }

        internal void SearchList(string key)
        {
            var listConfig = ResMgr.Load<ShortcutKeysConfig>("Profile/ShortcutKeyConfig");

            var list = listConfig.GetShortcutKeyConfig(key);

            // With no matches, the no-result marker is shown and nothing is added or laid out.
            if (list.Count == 0)
            {
                noResult.gameObject.SetActive(true);
                return;
            }
            
            foreach (var t in list)
            {
                ShortcutKey element = new ShortcutKey(t.KeyName, t.KeyCodes);
                AddElements(element);
            }
            
            CoroutineProcessor.Begin(CheckUI(), "搜索快捷键");
        }

        internal void ClearList()
        {
            for (var i = 0; i < Children.Count; i++)
            {
                // The null-conditional passes null for children whose Element was never created.
                // Children is then emptied, so later additions start from an empty list.
                Object.Destroy(Children[i].Element?.gameObject);
            }
            
            Children.Clear();
            
            noResult.gameObject.SetActive(false);
        }
    }
}

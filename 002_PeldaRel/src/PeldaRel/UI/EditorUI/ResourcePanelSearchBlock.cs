/*
 * Builds the resource panel's search bar: a keyword input field with a search icon next to an
 * import button. Colors come from the `searchfield` and `searchButtonColors` setting profiles.
 * Submit and typing callbacks pass straight through to the input field, and clicking the button
 * invokes `onImportBtnClick`. Once the UI exists, the button is pinned to the right edge and the
 * input field is padded on the right by the button's width plus 15 px; that padding is recomputed
 * whenever the button is shown or hidden.
 */
using UnityEngine;
using UnityGUIFramework.Animation;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityEngine.Events;
using Essential = UnityGUIFramework.Essential;


namespace PeldaRel.UI.EditorUI
{
    public class ResourcePanelSearchBlock : UGUILayout
    {
        /// <summary>
        /// Both accessors forward to the input field, so assigning this replaces the field's own
        /// submit handler.
        /// </summary>
        public System.Action<string> onSubmitText { get { return inputField.onSubmitText; } set { inputField.onSubmitText = value; } }
        public System.Action<string> onTypingText { get { return inputField.onTypingText; } }

        UGUILayoutOption inputfield_padding;

        public System.Action onImportBtnClick;

        Essential.InputField inputField;
        Essential.Button importButton;
        public ResourcePanelSearchBlock() : base ("搜索框", GetOptions())
        {
            inputField = new InputField("keywork", ResMgr.Load<Sprite>("SearchButtonIcon"), "请输入关键字")
            {
                background = ResMgr.Load<Sprite>("SearchFieldBackground"),
                padding = 7,
            };
            // The `submit_btn_*` entries tint the search icon, while the plain
            // `Normal`/`Hovered`/`Actived` entries tint the field itself.
            var serializedColor = AM3D.program.App.Setting.Get<QualaDex.Serializable.ColorProfile>("searchfield");
            var fieldColorBlock = ButtonColorBlock.Dark;
            fieldColorBlock.Normal = serializedColor["submit_btn_normal"];
            fieldColorBlock.Hovered = serializedColor["submit_btn_Hovered"];
            fieldColorBlock.Actived = serializedColor["submit_btn_Actived"];

            var searchFieldColorBlock = ButtonColorBlock.Light;
            searchFieldColorBlock.Normal =  serializedColor["Normal"];
            searchFieldColorBlock.Hovered = serializedColor["Hovered"];
            searchFieldColorBlock.Actived = serializedColor["Actived"];
            
            inputField.Transition = searchFieldColorBlock;
            inputField.SearchIconColors = fieldColorBlock;

            this.importButton = new Button("导入", ResMgr.Load<Sprite>("ImportAssetIcon"), importButtonClicked, new Vector2(64, 32));

            serializedColor = AM3D.program.App.Setting.Get<QualaDex.Serializable.ColorProfile>("searchButtonColors");
            var ImportButton = ButtonColorBlock.Light;
            ImportButton.Normal =  serializedColor["Normal"];
            ImportButton.Actived = serializedColor["Actived"];
            ImportButton.Hovered = serializedColor["Hovered"];
            ImportButton.Deactived = serializedColor["Deactived"];
            importButton.Transition = ImportButton;


            AddElements(inputField, importButton);
        }

        void importButtonClicked()
        {
            EvravelDebug.Tips("begin import contents");
            onImportBtnClick?.Invoke();
        }

        /// <summary>
        /// This hides or shows the button's `ButtonComponent` object, and `UpdateImportButtonState`
        /// then sets the `Element` object's active state and the field's padding to match.
        /// </summary>
        internal void UpdateImportMethod(mResources res)
        {
            var hasImport = res.AllowImport;
            if (hasImport)
            {
                importButton.ButtonComponent.gameObject.SetActive(true);
            }
            else
            {
                importButton.ButtonComponent.gameObject.SetActive(false);
            }
            UpdateImportButtonState(hasImport);
        }

        private static UGUILayoutOption[] GetOptions()
        {
            return new UGUILayoutOption[]
            {
            };
        }


        protected override System.Collections.IEnumerator AfterCheckUI()
        {

            var rect = importButton.Rect;
            // Pivot and both anchors are set to the right-middle point, so a zero anchored
            // position sits the button flush against the right edge.
            var SetAnchor = rect.pivot = rect.anchorMax = rect.anchorMin = new Vector2(1, .5f);
            rect.anchoredPosition = Vector2.zero;
            // For example, a 64 px wide button gives 79 px of right padding.
            int rightSize = (int)(rect.rect.width) + 15;
            this.inputfield_padding = UGUILayoutOptions.Padding(0, rightSize, 0, 0, false);
            inputfield_padding.Apply(inputField);

            var b = importButton.Element as ButtonUI;
            b.MainGraphic.sprite = ResMgr.Load<Sprite>("rectangle_r6");
            b.MainGraphic.type = UnityEngine.UI.Image.Type.Sliced;


            yield return null;
        }



        /// <summary>
        /// When the button is hidden the padding drops to 0, so the field spans the full width.
        /// </summary>
        public void UpdateImportButtonState(bool visible)
        {
            importButton.Element.gameObject.SetActive(visible);
            int rightSize = 0;
            if (visible)
            {
                rightSize = (int)(this.importButton.Rect.rect.width) + 15;
            }
            UGUILayoutOptions.Padding(0, rightSize, 0, 0, false).Apply(inputField);
        }

        /// <summary>
        /// Writes the text directly into the underlying input component.
        /// </summary>
        internal void ClearSearchBox()
        {
            var I = inputField.Element as InputFieldUI;
            I.Input.text = "";
        }
    }

}

/*
 * Builds a popup grid of dialog presets taken from the editor's dialog library, three to a row,
 * and hides itself when a click lands outside it. Start hides the template item, fetches the
 * library and lays out one clone per preset. Clicking a clone raises onDialogWasSelected with that
 * preset and closes the popup. Pointer enter and exit keep a hover flag that Update's click check
 * reads, so clicks inside the popup leave it open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PeldaRel.UI
{
    class DialogContentPopup : RectMonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private DialogContentPopupItem prefab;

        [SerializeField] 
        float spacing = 15;

        bool pointerStay = false;

        BuiltInAssetRoleDialog library;

        protected override void Start()
        {
            // The template stays inactive so only its clones show; each clone is activated on its
            // own after it is positioned.
            prefab.gameObject.SetActive(false);
            library = PeldaRelEditor.Editor.Libraries.GetLibrary<BuiltInAssetRoleDialog>();
            InitPanel();
        }

        void Update()
        {
            TryClosePanelIfNeed();
        }
        void TryClosePanelIfNeed()
        {
            if (UserInputUtility.GetDown(0))
            {
                // pointerStay changes only through this popup's enter and exit handlers, so a
                // press while hovering the popup does not close it.
                if (pointerStay == false)
                {
                    SetVisible(false);
                }
            }
        }
        void SetVisible(bool v)
        {
            gameObject.SetActive(v);
        }
        void InitPanel()
        {
            List<CharacterDialog> presets = library.List();

            RectTransform listRoot = prefab.transform.parent as RectTransform;
 
            // With 7 presets, rows = 7/3 + 1 = 3, so the list root is made 3 * (spacing + item
            // height) tall.
            int rows = (presets.Count / 3) + 1;
            float h = rows * (spacing + prefab.Rect.rect.size.y);
            listRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h);

            float w = prefab.Rect.rect.size.x + spacing;
            float height = prefab.Rect.rect.size.y + spacing;

            Vector2 pos = Vector2.zero;

            for (int i = 0; i < presets.Count; i++)
            {             
                // Index 4 gives row 1, column 1, so x = w and y = -height; y is negated so rows
                // stack downward from the root's anchor.
                int index_row = i / 3;
                int index_col = i % 3;

                float y = -index_row * height;
                float x = index_col * w;
                
                pos = new Vector2(x, y);
                
                CharacterDialog preset = presets[i];

                DialogContentPopupItem pi = Instantiate(prefab, listRoot);
                
                
                // The lambda captures the loop-local preset, so each item reports its own entry.
                pi.onDialogWasChose.AddListener(() =>
                {
                    ChoseNewPreset(preset);
                    SetVisible(false);
                });

                pi.Rect.anchoredPosition = pos;
                pi.gameObject.SetActive(true);
                
                pi.SetData(preset);
            }
        }

        public DialogSelectedEvents onDialogWasSelected = new DialogSelectedEvents();

        void ChoseNewPreset(CharacterDialog preset)
        {
            onDialogWasSelected?.Invoke(preset);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            pointerStay = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
           pointerStay = false;
        }

        /// <summary>
        /// This only logs the given style; no item's state is changed.
        /// </summary>
        internal void ShowSelect(string style)
        {
            EvravelDebug.Log("Current:" + style, "#0F0");
        }
    }
}

/*
 * A home-page button that clears the recent-project history after a yes/no prompt, and greys
 * itself out while clearAll reports no recent projects. Update polls clearAll every frame, so
 * clearAll must be assigned before the first frame. The pointer handlers do nothing while the
 * button is disabled, which keeps them from overwriting the dimmed colours.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using LitJson;
using Evravel.AnimizRest;
using PeldaRel.UI.Common;
using Image = UnityEngine.UI.Image;
using Button = UnityEngine.UI.Button;

namespace PeldaRel.UI.Home
{
    [Alias(prefabName = "HomeUi/ClearAllButton")]
    class ClearAllButtonUI : Interactable
    {
        internal ClearAllButton clearAll;
        [SerializeField] private Button clearAllButton;
        [SerializeField] private Image icon;
        [SerializeField] private Text text;

        protected override void Start()
        {
            clearAllButton.onClick.AddListener(OnClearAll);
        }
        private void Update()
        {
            if (clearAll.IsNoRecentProject)
            {
                clearAllButton.interactable = false;
                icon.color = new Color(1, 1, 1, 0.2f);
                text.color = new Color(1, 1, 1, 0.2f);
                return;
            }
            // Colours are reset to white only on the change from disabled to enabled; doing it
            // every frame would wipe out the hover tint set in OnPointerEnter.
            if (!clearAllButton.interactable)
            {
                clearAllButton.interactable = true;
                icon.color = new Color(1, 1, 1);
                text.color = new Color(1, 1, 1);
            }
        }
        #region 鼠标事件
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (!clearAllButton.interactable)
            {
                return;
            }
            base.OnPointerEnter(eventData);
            icon.color = new Color(0x04 / 255f, 0x96 / 255f, 0xFA / 255f);
            text.color = new Color(0x04 / 255f, 0x96 / 255f, 0xFA / 255f);
        }
        public override void OnPointerExit(PointerEventData eventData)
        {
            if (!clearAllButton.interactable)
            {
                return;
            }
            base.OnPointerExit(eventData);
            icon.color = Color.white;
            text.color = Color.white;
        }
        #endregion

        private void OnClearAll()
        {
            // ConfirmClearAll is handed to the prompt as its answer handler, and only a true
            // answer fires clearAll.OnClearAll, which is skipped when null.
            GlobalCanvas.MessageBoxYesNo("是否要清除全部工程的历史记录？", ConfirmClearAll, "清除全部");
        }
        private void ConfirmClearAll(bool value)
        {
            if (value)
            {
                clearAll.OnClearAll?.Invoke();
            }
        }
    }
}

/*
 * Forwards clicks on its button to the owning ReloadButton. The link comes from Initialize, which
 * the owner calls right after loading, and the listener is added in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Home
{
    [Alias(prefabName = "HomeUi/ReloadButton")]
    class ReloadButtonUI : UIElement
    {
        [SerializeField] private Button reloadButton;

        private ReloadButton reloadButtonUGUI;

        internal void Initialize(ReloadButton reloadButton)
        {
            reloadButtonUGUI = reloadButton;
        }

        protected override void Start()
        {
            reloadButton.onClick.AddListener(OnReloadTemplate);
        }

        private void OnReloadTemplate()
        {
            reloadButtonUGUI.ReloadTemplate();
        }
    }
}

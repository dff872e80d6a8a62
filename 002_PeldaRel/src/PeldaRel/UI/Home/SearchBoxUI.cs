/*
 * Relays end-of-edit events from the shared SearchBoxCommonUI to the owning SearchBox's OnEndEdit.
 * The listener is added in Start, and the owner arrives through Initialize.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel.UI.Common;

namespace PeldaRel.UI.Home
{
    [Alias(prefabName = "HomeUi/SearchBox")]
    class SearchBoxUI : UIElement
    {
        private SearchBox searchBox;
        [SerializeField] private SearchBoxCommonUI commonUI;

        internal void Initialize(SearchBox searchBox)
        {
            this.searchBox = searchBox;
        }

        protected override void Start()
        {
            commonUI.OnEndEdit.AddListener(OnEndEdit);
        }

        private void OnEndEdit(string keyword)
        {
            searchBox.OnEndEdit?.Invoke(keyword);
        }
    }
}

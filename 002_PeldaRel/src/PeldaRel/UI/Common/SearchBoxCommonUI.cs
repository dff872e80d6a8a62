using UnityEngine;
using UnityGUIFramework.Core;
using InputField = UnityEngine.UI.InputField;

namespace PeldaRel.UI.Common
{
    /// <summary>
    /// The search field shared by the search boxes: it raises OnEndEdit with the typed keyword.
    /// </summary>
    class SearchBoxCommonUI : UIElement
    {
        [SerializeField]
        private InputField input;

        public InputField.SubmitEvent OnEndEdit = new InputField.SubmitEvent();

        protected override void Start()
        {
            base.Start();
            input.onEndEdit.AddListener(OnEndEdit.Invoke);
        }
    }
}

/*
 * Shows a button in the property panel that runs a stored action. HieProperty_Button keeps the
 * callback, and a click calls its Action, which invokes that callback.
 */
namespace ExAsset
{
    using CalraRio;
    using System;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class HiePropertyDrawer_Button : PropertyDrawer<HieProperty_Button>
    {
       [SerializeField]Button btn;
       [SerializeField]Text btnText;

        private void Start()
        {
            btn.onClick.AddListener(OnButtonCLicked);
        }

        void OnButtonCLicked()
        {
            // Does nothing when no property has been set.
            reference?.Action();
        }

        public override void SetProperty(HieProperty_Button property)
        {
            this.reference = property;
            this.FieldText.text = reference.FieldName;

            this.btnText.text = reference.ButtonText;
        }
    }

    public class HieProperty_Button : Property<object>
    {
        public override string PropertyType => "method";

        /// <summary>
        /// Caption used until ButtonText is assigned.
        /// </summary>
        public string ButtonText { get; set; } = "按钮";

        System.Action callback;
        public HieProperty_Button(System.Action method)
        {
            callback = method;

            //unavaliable
            Get = () =>
            {
                // Reading is not supported: it logs an error and yields null.
                Debug.LogError(FieldName + " cannot get， it is an method.");
                return null;
            };
            // Writing accepts only an Action, which replaces the callback; any other value is
            // logged and ignored.
            Set = (obj) =>
            {
                if (obj is System.Action)
                {
                    callback = obj as Action;
                }
                else
                {
                    Debug.LogError(FieldName + " cannot set");
                }
            };
        }

        public void Action()
        {
            // With a null callback, nothing happens.
            callback?.Invoke();
        }
    }
}

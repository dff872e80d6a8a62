/*
 * Shows or hides a checkmark image to match a toggle's on state. Each pointer press flips that
 * state, and a listener added at start keeps the checkmark in step with later changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI
{
    internal class AutoAdjustDurationToggleUI : ToggleUI
    {
        #region Model

        [SerializeField] private Image checkmark;
        #endregion

        #region Template-Implements

        protected override void Start()
        {
            // Syncs the checkmark once with the initial state, because the listener only reacts to
            // later changes.
            checkmark.gameObject.SetActive(IsOn);
            onValueChanged.AddListener(OnUpdateUI);
        }

        protected override void onPointerDown()
        {
            SetIsOn(!IsOn);
        }

        #endregion

        #region Deal UI
        private void OnUpdateUI(bool isOn)
        {
            if (isOn)
            {
                checkmark.gameObject.SetActive(true);
            }
            else
            {
                checkmark.gameObject.SetActive(false);
            }
        }

        #endregion
    }
}

/*
 * Links the Toggle on this GameObject to PostProcessingEditor and registers itself as the editor's
 * AeSwitch, so the editor can turn the toggle off.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PostProcessingEditorBuiltInToggle : MonoBehaviour
{
    [SerializeField] Toggle aeToggle;

    void Start()
    {
        Toggle toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(toggleValueChanged);
        // The field is overwritten with this GameObject's own Toggle, which replaces any value
        // assigned in the Inspector.
        aeToggle = toggle;

        PostProcessingEditor.AeSwitch = this;
    }

    private void toggleValueChanged(bool isOn)
    {
        PostProcessingEditor.SetOutputPostProcessingSetting(isOn);
    }

    internal void SetDisable()
    {
        // If the toggle was on, this also raises onValueChanged, which passes false to
        // SetOutputPostProcessingSetting.
        aeToggle.isOn = false;
    }
}

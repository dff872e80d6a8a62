/*
 * Shows the graphic only while the toggle's state equals isOn. Start subscribes to the toggle's
 * changes and applies the current state at once.
 */
using UnityEngine.UI;
[UnityEngine.RequireComponent(typeof(Graphic))]
public class ToggleGraphic: UnityEngine.MonoBehaviour
{
	[UnityEngine.SerializeField] private Graphic graphic;
	[UnityEngine.SerializeField] private Toggle toggle;
	[UnityEngine.SerializeField] private bool isOn;
	private void Start()
	{
		if (toggle)
		{
			toggle.onValueChanged.AddListener(toggleValueChanged);
		}
		if (graphic && toggle)
		{
			// Brings the graphic in line with the toggle's state at startup, before any change
			// event fires.
			toggleValueChanged(toggle.isOn);
		}
	}

	private void toggleValueChanged(bool toggleIsOn)
	{
		graphic.enabled = toggleIsOn == isOn;
	}
}

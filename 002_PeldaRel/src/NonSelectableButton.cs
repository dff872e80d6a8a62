using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Core;

/**
 * A non-popup element to simulate button
 */
public class NonSelectableButton : Button
{
	/// <summary>
	/// Left empty so clicks never make the button the selected object, which keeps its visuals out
	/// of the Selected state.
	/// </summary>
	public override void OnSelect(BaseEventData eventData)
	{
		//Disable Selectable
	}
}

/*
 * Extends NonSelectableButton so that one state change recolors several graphics. After the base
 * transition, each TransitionPair that has a graphic cross-fades to the color its own ColorBlock
 * gives for the new state, over that block's fade duration.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
/**
 * A non-popup element to simulate button
 * With extra Transition Pair
 */
public class MultipleStatusButton : NonSelectableButton
{
	[SerializeField]
	private TransitionPair[] Transitions;

	protected override void DoStateTransition(SelectionState state, bool instant)
	{
		base.DoStateTransition(state, instant);
		if(Transitions != null){
			foreach (var transition in Transitions)
			{
				if(transition.graphic)
				{
					// The two true arguments make the fade ignore Time.timeScale and include the
					// alpha channel.
					transition.graphic.CrossFadeColor(_get_color(transition.colors,state),transition.colors.fadeDuration,true,true);
				}
			}
		}
	}

	private Color _get_color(ColorBlock colors,SelectionState state)
	{
		switch(state)
		{
			case SelectionState.Normal:
				return colors.normalColor;
			case SelectionState.Highlighted:
                return colors.highlightedColor;
			case SelectionState.Pressed:
                return colors.pressedColor;
			case SelectionState.Selected:
                return colors.selectedColor;
			case SelectionState.Disabled:
                return colors.disabledColor;
			// Any state not listed falls back to the normal color.
			default:
				return colors.normalColor;
		}
	}
}

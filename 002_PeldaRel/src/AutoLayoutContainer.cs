/*
 * Yields the base checkMe coroutine, then, if an element exists and isMarked is false, marks that
 * element's rect as an auto-layout element.
 */
using System.Collections.Generic;
using UnityGUIFramework.Core;

internal class AutoLayoutContainer : UGUILayout
{
	private bool isMarked;

	public AutoLayoutContainer(string name, params UGUILayoutOption[] opts) : base(name, opts)
	{
	}

	protected override System.Collections.IEnumerator checkMe()
	{
		yield return base.checkMe();
		if(Element && !isMarked)
		{
			UGUILayoutOptions.MarkAsAutoLayoutElement(Element.Rect);
		}
	}
}

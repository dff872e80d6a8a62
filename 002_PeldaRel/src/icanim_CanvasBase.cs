/*
 * Base for canvas-layer animations. Subclasses call Target, which calls ResearchTarget when no
 * live layer is held and then returns the cached layer. ToString prints times with two decimals.
 */
using UnityEngine;

public class icanim_CanvasBase : ICanvasAnimate
{
	protected ICanvasLayer targetBehaviour;

	protected ICanvasLayer Target()
	{
		if (!(targetBehaviour)) ResearchTarget();
		return targetBehaviour;
	}

	protected void ResearchTarget()
	{
	}

	public override string ToString() => StartTime.ToString("0.00") + " -> " + End.ToString("0.00") + "  ## " + DisplayName + " (" + targetBehaviour?.name + ") ";
}

/*
 * Base for graphic animations. Target resolves the graphic lazily by looking up targetGuid in the
 * canvas module, and reuses the cached reference while Unity reports it alive.
 */
using UnityEngine;

public class icanim_GraphicBase : ICanvasAnimate
{
    private VisionGraphicBehaviour targetBehaviour;

	protected VisionGraphicBehaviour Target()
	{
		if (!(targetBehaviour)) ResearchTarget();
		return targetBehaviour;
	}

	protected void ResearchTarget()
	{
		targetBehaviour = PeldaRelEditor.Editor.CanvasModule.Find<VisionGraphicBehaviour>(targetGuid);
	}
	
	public override string ToString() => $"from {StartTime} to {End} -{DisplayName} ({targetBehaviour?.name}) ";
}

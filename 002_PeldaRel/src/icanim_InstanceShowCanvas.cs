/*
 * Entry animation for a canvas layer. Each SeekRelative call activates the layer's GameObject if
 * the layer reports itself not visible.
 */
using UnityEngine;

public class icanim_InstanceShowCanvas : icanim_CanvasBase
{
	public icanim_InstanceShowCanvas()
	{
	}

	public icanim_InstanceShowCanvas(string guid, float from, float to)
	{
		DisplayName = "入场动画（立即）";
		StartTime = from;
		Length = to - from;
		targetGuid = guid;
	}

	/// <summary>
	/// Also pre-sets the target, so Target can return it directly while it stays alive.
	/// </summary>
	public icanim_InstanceShowCanvas(ICanvasLayer item, float from, float to) : this(item.guid, from, to)
	{
		targetBehaviour = item;
	}

	protected override void SeekRelative(float relativeTime)
	{
		var target = Target();
		if (target && !target.Visible) target.gameObject.SetActive(true);
	}
}

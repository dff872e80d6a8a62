/*
 * Exit animation for a canvas layer. Each SeekRelative call deactivates the layer's GameObject if
 * the layer reports itself visible.
 */
using UnityEngine;

public class icanim_InstanceHideCanvas : icanim_CanvasBase
{
	public icanim_InstanceHideCanvas()
	{
	}

	public icanim_InstanceHideCanvas(string guid, float from, float to)
	{
		DisplayName = "退场动画（立即）";
		StartTime = from;
		Length = to - from;
		targetGuid = guid;
	}

	/// <summary>
	/// Takes integer times and also pre-sets the target, so Target can return it without a lookup
	/// while it stays alive.
	/// </summary>
	public icanim_InstanceHideCanvas(ICanvasLayer item, int from, int to) : this(item.guid, from, to)
	{
		targetBehaviour = item;
	}

	protected override void SeekRelative(float relativeTime)
	{
		var target = Target();
		if (target && target.Visible) target.gameObject.SetActive(false);
	}
}

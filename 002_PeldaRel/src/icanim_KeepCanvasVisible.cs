/*
 * Keeps a canvas layer shown over its span: each SeekRelative call activates the layer's
 * GameObject if it is not visible.
 */
using UnityEngine;

public class icanim_KeepCanvasVisible : icanim_CanvasBase
{
	public icanim_KeepCanvasVisible()
	{

	}
	/// <summary>
	/// Caches the layer and copies its guid; the length is to minus from, for example 1 to 4 gives
	/// 3.
	/// </summary>
	public icanim_KeepCanvasVisible(ICanvasLayer item, float from, float to)
	{
		this.targetBehaviour = item;
		this.targetGuid = item.guid;
		this.StartTime = from;
		this.Length = to - from;
		DisplayName = "保持显示(系统)";
	}

	protected override void SeekRelative(float relativeTime)
	{
		var target = Target();
		if (target && !target.Visible) target.gameObject.SetActive(true);
	}
}

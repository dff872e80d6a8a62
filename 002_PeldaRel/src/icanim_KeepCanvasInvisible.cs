/*
 * Keeps a canvas layer hidden over its span: each SeekRelative call deactivates the layer's
 * GameObject if it is visible.
 */
using UnityEngine;

public class icanim_KeepCanvasInvisible : icanim_CanvasBase
{
	public icanim_KeepCanvasInvisible()
	{

	}
	/// <summary>
	/// Caches the layer and copies its guid; the length is to minus from, for example 2 to 5 gives
	/// 3.
	/// </summary>
	public icanim_KeepCanvasInvisible(ICanvasLayer item, float from, float to)
	{
		this.targetBehaviour = item;
		this.targetGuid = item.guid;
		this.StartTime = from;
		this.Length = to - from;
		DisplayName = "不显示(系统)";
	}

	protected override void SeekRelative(float relativeTime)
	{
		var target = Target();
		if (target && target.Visible) target.gameObject.SetActive(false);
	}
}

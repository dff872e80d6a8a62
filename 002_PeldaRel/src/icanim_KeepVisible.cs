/*
 * Keeps a graphic visible over its span; each SeekRelative call shows the resolved graphic if it
 * is hidden.
 */
using UnityEngine;

public class icanim_KeepVisible : icanim_GraphicBase
{
	public icanim_KeepVisible()
	{
	}

	public icanim_KeepVisible(string guid, float from, float to)
	{
		DisplayName = "显示";
		StartTime = from;
		Length = to - from;
		targetGuid = guid;
	}

	protected override void SeekRelative(float relativeTime)
	{
		var target = Target();
		if (target && !target.Visible) target.SetVisible(true);
	}
}

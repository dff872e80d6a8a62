/*
 * Hide animation for a graphic; each SeekRelative call makes the resolved graphic invisible if it
 * is currently visible. Its length is to minus from.
 */
using UnityEngine;

public class icanim_InstanceHide : icanim_GraphicBase
{
	public icanim_InstanceHide()
	{
	}

	public icanim_InstanceHide(string guid, float from, float to)
	{
		DisplayName = "消失";
		StartTime = from;
		Length = to - from;
		targetGuid = guid;
	}

	protected override void SeekRelative(float relativeTime)
	{
		var target = Target();
		if (target && target.Visible) target.SetVisible(false);
	}
}

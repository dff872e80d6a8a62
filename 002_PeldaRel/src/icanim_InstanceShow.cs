/*
 * Show animation for a graphic with a fixed 0.1-second length. Each SeekRelative call makes the
 * resolved graphic visible if it is hidden.
 */
using UnityEngine;

public class icanim_InstanceShow : icanim_GraphicBase
{
	public icanim_InstanceShow()
	{
	}

	public icanim_InstanceShow(string guid, float starttime)
	{
		DisplayName = "出现";
		this.StartTime = starttime;
		this.targetGuid = guid;
		Length = 0.1f;
	}

	protected override void SeekRelative(float relativeTime)
	{
		var target = Target();
		if (target && !target.Visible) target.SetVisible(true);
	}
}

/*
 * Keeps a graphic invisible over its span. Each SeekRelative call hides the graphic if it is
 * visible.
 */
using System;
using UnityEngine;

public class icanim_KeepInVisible : icanim_GraphicBase
{
	public icanim_KeepInVisible(string guid, float from, float to)
	{
		DisplayName = "不显示";
		StartTime = from;
		Length = to - from;
		targetGuid = guid;
	}

	
	protected override void SeekRelative(float relativeTime)
	{
		var target = this.Target();
		if (target)
		{
			if (target.Visible) target.SetVisible(false);
		}
		else
		{
			// When the guid resolves to no graphic, the lookup failure is logged as a warning and
			// nothing is thrown.
			EvravelDebug.LogWarning(new Exception("Find not graphic item with " + targetGuid));
		}
	}
}

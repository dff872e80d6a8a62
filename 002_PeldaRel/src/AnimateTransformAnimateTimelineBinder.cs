/*
 * Draws the clips of one AnimateTransformAnimate on a TimelineAutoType and sends deletions made
 * there back to it. SetTimeline has to run before SetTarget, because SetTarget writes the title
 * through the timeline. SetDirty only sets a flag, and the redraw happens on the next Update, or
 * right away when the object is inactive. The timeline's flush callback saves through the target,
 * and Delete matches a ClipRange by reference against the entry, exit and strong clips.
 */
using ExAsset;
using UnityEngine;
using UnityEngine.UI;

public class AnimateTransformAnimateTimelineBinder : MonoBehaviour, TimelineAutoTypeClipHandler
{
	/// <summary>
	/// Each prefix is joined with entry_anim, strong_anim or exit_anim to form the sprite and color
	/// keys.
	/// </summary>
	readonly string spritePrefix = "anim_3d_icon_";
	readonly string colorPrefix = "anim_3d_color_";

	private AnimateTransformAnimate target;
	private TimelineAutoType timeline;
	private bool isDirty;

	private void Update()
	{
		if (isDirty) RedrawTimeline();
	}

	private void EnableTimeline()
	{
		timeline.gameObject.SetActive(true);
	}
	private void DisableTimeline()
	{
		timeline.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears and redraws every clip in entry, strong, exit order. StrongProperties is read by the
	/// same index as Strong, so the two counts have to match.
	/// </summary>
	private void RedrawTimeline()
	{
		timeline.Clear();
		if (target.Entry != null)
		{
			timeline.DrawClip(target.Entry.AnimateClip, target.Entry.AnimateClip.AnimationInfo.Name,
				PeldaRel.ResMgr.Data.Load<Sprite>(spritePrefix + "entry_anim"),
				TimelineAutoType.Colors[colorPrefix + "entry_anim"], target.EntryProperty
				);
		}
		for (int i = 0, z = target.Strong.Count; i != z; ++i)
		{
			var anim = target.Strong[i];
			var prop = target.StrongProperties[i];
			timeline.DrawClip(anim.AnimateClip, anim.AnimateClip.AnimationInfo.Name,
				PeldaRel.ResMgr.Data.Load<Sprite>(spritePrefix + "strong_anim"),
				TimelineAutoType.Colors[colorPrefix + "strong_anim"], prop);
		}
		if (target.Exit != null)
		{
			timeline.DrawClip(target.Exit.AnimateClip, target.Exit.AnimateClip.AnimationInfo.Name,
				PeldaRel.ResMgr.Data.Load<Sprite>(spritePrefix + "exit_anim"),
				TimelineAutoType.Colors[colorPrefix + "exit_anim"], target.ExitProperty);
		}
		isDirty = false;
	}

	internal void SetTarget(AnimateTransformAnimate transAnim)
	{
		target = transAnim;
		timeline.SetTitle(target.GetDisplayName());
	}
	internal void SetTimeline(TimelineAutoType tl)
	{
		timeline = tl;
		timeline.onFlush = onTimelineFlushCallback;
		timeline.SetHandler(this);
	}

	private void onTimelineFlushCallback()
	{
		target.SaveFile();
	}

	internal void SetDirty()
	{
		isDirty = true;
		// Unity does not call Update on inactive objects, so the redraw is run here directly.
		if (!gameObject.activeInHierarchy) Update();
	}

	internal void Release()
	{
		timeline.Release();
		Debug.Log("Release timeline binder AnimateTransformAnimateTimelineBinder");
	}

	public void Delete(ClipRange clip)
	{
		if (clip == null)
		{
			EvravelDebug.LogError($"Delete an unknow obj:{clip}");
			return;
		}
		if (target?.Entry?.AnimateClip == clip)
		{
			target.Remove(target.Entry);
			return;
		}
		if (target?.Exit?.AnimateClip == clip)
		{
			target.Remove(target.Exit);
			return;
		}

		var r = target.Strong.Find(a => a.AnimateClip == clip);
		if (r != null)
		{
			target.Remove(r);
			return;
		}
		EvravelDebug.LogError($"Delete an unknow obj:{clip}");
	}
}

/*
 * Moves a character's transform on Seek from CharacterMotivate clips taken from the
 * CharacterTransformBehaviour set by SetCtrl, which has to be set before Seek. If a clip covers
 * the time, a rotation clip turns the character in place, and a path clip interpolates between
 * keys and turns toward the next segment at its end. If no clip covers the time, the character
 * snaps to the last key of the latest ended clip, or to the first key of the earliest clip, or to
 * its default position when there are no clips. SortNaviKeysBytime orders the controller list by
 * start time, which sets which clip tryGetPathData finds first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Unity.Mathematics;

public class NormalTransformAnimate : IPlayableObject
{
	private CharacterBehaviour character;
	public Transform target => character?.transform;
	private CharacterTransformBehaviour ctrl;

	internal void SetCtrl(CharacterTransformBehaviour behaviour)
	{
		this.ctrl = behaviour;
	}

	public NormalTransformAnimate(CharacterBehaviour characterBehaviour)
	{
		character = characterBehaviour;
	}
	public bool KeepStand = true;

	public void Prepare()
	{
	}

	public void QuitPlay()
	{
	}

	/// <summary>
	/// Length of the final part of a segment during which the facing blends toward the next
	/// direction.
	/// </summary>
	private const float ROTATE_DURATION = .1f;
	public void Seek(float time)
	{
		if (!character)
		{
			Debug.LogError("NOT Character , connot continue");
			return;
		}

		if (!tryGetPathData(time, out var pathdata))
		{
			TryFindLastMathKeyUpdateLocation(time);
			return;
		}

		if (VisionHelper.IsRotatePath(pathdata))
		{
			RotateTo(pathdata, time);
			ctrl.transform.position = GetPositionOn(time);
			return;
		}

		// The keys are copied so that sorting does not reorder the clip's own list.
		var keys = new List<RoleNaviPathKey>(pathdata.Keys);

		if (keys.Count == 0) return;
		keys.Sort((a, b) => a.time.CompareTo(b.time));
		// Finds the last key at or before the time. For keys at 0, 2 and 5 and time 3, the index
		// is 1, so the tween runs from the key at 2 to the key at 5. A time before the first key
		// keeps index 0.
		int index = 0;
		for (int i = 0; i < keys.Count; i++)
		{
			if (keys[i].time > time) break;
			index = i;
		}

		var from = keys[index];
		if (index + 1 >= keys.Count)
		{
			Flash(from.position, from.rotation);
			return;
		}
		var to = keys[index + 1];
		Vector3 destinate_face_to = Vector3.zero;
		// The facing after reaching the target key points toward the key after it, or else along
		// that key's own rotation.
		if (index + 2 < keys.Count)
		{
			destinate_face_to = keys[index + 2].position - to.position;
		}
		else
		{
			destinate_face_to = VisionHelper.QuaternionToDirection(to.rotation);
		}
		TweenTo(from, to, time, destinate_face_to);
	}

	/// <summary>
	/// Picks the non-rotation clip whose start or end is nearest to the time. For clips [0,4] and
	/// [6,10] at time 5.5, the distances are 1.5 and 0.5, so the second clip wins and its first key
	/// is used because 5.5 is before 10. Exceptions go to Program.HandleException, and the current
	/// position is returned.
	/// </summary>
	private Vector3 GetPositionOn(float time)
	{
		try
		{
			Func<CharacterMotivate, float> get_distance = (clip) =>
			{
				float d_st = Mathf.Abs(clip.start - time);
				float d_ed = Mathf.Abs(clip.end - time);
				float distance = Mathf.Min(d_st, d_ed);
				return distance;
			};
			Comparison<CharacterMotivate> comparison = (x, y) => get_distance(x).CompareTo(get_distance(y));
			var list = ctrl.GetList() // 所有 clip 列表
					.Select(clip => clip as CharacterMotivate)
					 .Where(mo => !VisionHelper.IsRotatePath(mo))
						.ToList();
			if (list.Count > 1) list.Sort(comparison);

			var clipnow = list.FirstOrDefault(); // 确保取到第一个，如果没有返回 null
			if (clipnow == null) return ctrl.transform.position;
			if (time >= clipnow.end) return clipnow.Keys[clipnow.Keys.Count - 1].position;
			return clipnow.Keys[0].position;
		}
		catch (Exception e)
		{
			Program.HandleException(e);
			return ctrl.transform.position;
		}
	}

	/// <summary>
	/// Only the first two keys are used. For key times 1 and 3 at time 2, the slerp factor is 0.5.
	/// </summary>
	private void RotateTo(CharacterMotivate dat, float time)
	{
		var keys = dat.Keys;
		target.position = keys[0].position;
		var from = keys[0].rotation;
		var to = keys[1].rotation;
		var duration = keys[1].time - keys[0].time;
		var current = (time - keys[0].time) / duration;
		current = Mathf.Clamp01(current);
		var rotation = Quaternion.Slerp(from, to, current);
		target.rotation = rotation;
	}

	private void TweenTo(RoleNaviPathKey from, RoleNaviPathKey to, float time, Vector3 destinate_face_to)
	{
		var interval = to.time - from.time;
		// Keys at the same time would divide by zero, so a tiny interval is used in their place.
		if (interval == 0) interval = 0.001f;
		var delta = time - from.time;
		var current = delta / interval;
		current = Mathf.Clamp01(current);
		var face_to = to.position - from.position;
		var translation = face_to * current + from.position;
		target.position = translation;

		// While more than ROTATE_DURATION remains, the character faces along the segment. After
		// that it blends toward the next direction. For interval 2 and delta 1.95, waiting is 0.05
		// / 0.1 = 0.5, which gives a blend of 0.5.
		if (delta + ROTATE_DURATION < interval)
		{
			face_to.Normalize();
			if (face_to != Vector3.zero)
				target.rotation = quaternion.LookRotation(face_to, Vector3.up);
		}
		else
		{
			var waiting = interval - delta;
			waiting /= ROTATE_DURATION;
			waiting = 1 - Mathf.Clamp01(waiting);
			// A zero direction has no heading, so the current facing is kept for it.
			quaternion quater_old_face = face_to != Vector3.zero
				? quaternion.LookRotation(face_to.normalized, Vector3.up)
				: (quaternion)target.rotation;
			quaternion quater_will_face = destinate_face_to != Vector3.zero
				? quaternion.LookRotation(destinate_face_to.normalized, Vector3.up)
				: quater_old_face;
			target.rotation = Quaternion.Lerp(quater_old_face, quater_will_face, waiting);
		}
	}
	public bool TryGetPathData(float time, out CharacterMotivate pathdata)
	{
		return tryGetPathData(time, out pathdata);
	}

	/// <summary>
	/// Returns the first clip in the controller's current order whose inclusive range contains the
	/// time.
	/// </summary>
	private bool tryGetPathData(float time, out CharacterMotivate pathdata)
	{
		pathdata = null;
		foreach (var clip in ctrl.GetList())
		{
			if (clip.start <= time && clip.end >= time)
			{
				pathdata = clip as CharacterMotivate;
				return true;
			}
		}
		return false;
	}

	private bool TryFindLastMathKeyUpdateLocation(float time)
	{
		var clips = ctrl.GetList();
		if (clips == null || clips.Count == 0)
		{
			character.SeekDefaultPosition();
			return false;
		}
		if (TryFindLastPathKey(time, out var last_motivate))
		{
			if (last_motivate.Keys.Count > 0)
			{
				var last_motivate_last_key = last_motivate.Keys[last_motivate.Keys.Count - 1];
				Flash(last_motivate_last_key.position, last_motivate_last_key.rotation);
				return true;
			}
		}
		else
		{
			if (TryFindFirstKey(out var first_mocake_motivate) && first_mocake_motivate.Keys.Count > 0)
			{
				var first_mocake_last_key = first_mocake_motivate.Keys[0];
				Flash(first_mocake_last_key.position, first_mocake_last_key.rotation);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// After sorting by start, drops clips that end after the time and takes the latest-starting
	/// one that is left, but only if it has keys.
	/// </summary>
	public bool TryFindLastPathKey(float time, out CharacterMotivate path)
	{
		path = null;
		SortNaviKeysBytime();
		var clips = ctrl.GetListClone();
		clips.RemoveAll(item => item.end > time);
		if (clips.Count > 0)
		{
			var clip = clips[clips.Count - 1];
			if (clip.Keys.Count > 0)
			{
				path = clip;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 按照时间排序所有 轴 , 2019.02.22 改为按照 开始的时间排序
	/// </summary>
	private void SortNaviKeysBytime()
	{
		ctrl.GetList().Sort((a, b) => a.start.CompareTo(b.start));

	}

	private bool TryFindFirstKey(out CharacterMotivate key)
	{
		SortNaviKeysBytime();
		if (ctrl.GetList().Count > 0)
		{
			key = ctrl.GetList()[0] as CharacterMotivate;
			return true;
		}
		key = null;
		return false;
	}

	/// <summary>
	/// Keeps only the yaw and zeroes pitch and roll, so a snapped character stays upright.
	/// </summary>
	internal void Flash(Vector3 pos, Quaternion quater)
	{
		var angle = quater.eulerAngles;
		angle.x = 0;
		angle.z = 0;
		quater = Quaternion.Euler(angle);
		target.position = pos;
		target.rotation = quater;
	}
}

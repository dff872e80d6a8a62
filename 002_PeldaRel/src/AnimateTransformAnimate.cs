/*
 * Keeps, for one Transform, at most one entry clip, a list of strong clips, and at most one exit
 * clip, and places and plays them on a timeline. UpdateAnimate sends an AnimationInfo by its Type
 * string to the matching SetOrAdd method or to clearing. New clips get a range from DesirveRange
 * around the time stored by the last Mark call, which is zero before any call. After each change,
 * animStateChanged creates, updates or removes this object's timeline in
 * VisionAnimateScriptCenter. Prepare, Seek and QuitPlay reach the clips in entry, strong, exit
 * order. Position and rotation are a base part plus a relative offset, and every setter writes
 * their sum to the transform.
 */
using ExAsset;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using PeldaRel;

public class AnimateTransformAnimate : IPlayableObject, IDeployTarget, ITransformTarget
{
	internal string GetDisplayName()
	{
		return transform.name ?? "";
	}

	public void Prepare()
	{
		enumerateobjects((anim) =>
		{
			if (anim != null) anim.Prepare();
		});
	}

	public void QuitPlay()
	{
		enumerateobjects((anim) =>
		{
			if (anim != null) anim.QuitPlay();
		});
	}

	/// <summary>
	/// Matches the clip by reference against entry, then exit, then the strong list, and refreshes
	/// the timeline state afterwards even if nothing matched.
	/// </summary>
	internal void Remove(I3DAnimationClip anim)
	{
		if (Entry == anim) entryAnim = null;
		else if (Exit == anim) exitAnim = null;
		else
		{
			// The index is read before removal so that the provider at the same position in
			// StrongProperties is dropped too; the binder reads both lists by one shared index.
			int index = Strong.IndexOf(anim);
			if (index >= 0 && index < StrongProperties.Count) StrongProperties.RemoveAt(index);
			Strong.Remove(anim);
		}
		animStateChanged();
	}

	public void Seek(float time)
	{
		enumerateobjects((anim) =>
		{
			if (anim != null) anim.Seek(time);
		});
		// The object is shown only between the entry start and the exit end, inclusive. For
		// example, with entry start 2 and exit end 8, time 1 hides it, 5 shows it and 9 hides it.
		// Without an entry the lower bound is 0, and without an exit there is no practical upper
		// bound.
		float min = 0f;
		float max = int.MaxValue;
		if (entryAnim != null) min = entryAnim.AnimateClip.start;
		if (exitAnim != null) max = exitAnim.AnimateClip.end;
		bool disable = time < min || time > max;
		SetGameObjectActive(!disable);
	}

	internal void SetGameObjectActive(bool actived)
	{
		// The Unity bool check skips a destroyed transform, and SetActive is called only when the
		// active state would change.
		if (transform && transform.gameObject.activeInHierarchy != actived) transform.gameObject.SetActive(actived);
	}

	Vector3 m_RelativePosition;
	Vector3 m_RelativeRotation;
	public Vector3 RelativePosition
	{
		get => m_RelativePosition;
		set { m_RelativePosition = value; onSetRelative(); }
	}
	public Vector3 RelativeRotation
	{
		get => m_RelativeRotation;
		set { m_RelativeRotation = value; onSetRelative(); }
	}

	/// <summary>
	/// The setter keeps the relative offset and moves the base instead. For example, with a
	/// relative offset of (1,0,0), setting (5,0,0) stores a base of (4,0,0).
	/// </summary>
	public Vector3 Position
	{
		get => basePosition + RelativePosition;
		set
		{
			basePosition = value - RelativePosition;
			onSetRelative();
		}
	}

	/// <summary>
	/// Euler angles are added and subtracted per component, in the same way as Position.
	/// </summary>
	public Vector3 EulerAngles
	{
		get => baseRotation + RelativeRotation;
		set
		{
			baseRotation = value - RelativeRotation;
			onSetRelative();
		}
	}
	public Vector3 basePosition { get; set; }
	public Vector3 baseRotation { get; set; }

	/// <summary>
	/// Runs after every base or relative change, so the transform always shows base plus offset in
	/// world space.
	/// </summary>
	void onSetRelative()
	{
		transform.position = basePosition + RelativePosition;
		transform.eulerAngles = baseRotation + RelativeRotation;
	}

	public bool hasAnimate
	{
		get
		{
			if (entryAnim != null) return true;
			if (exitAnim != null) return true;
			if (strongAnimations != null && strongAnimations.Count > 0) return true;
			return false;
		}
	}
	public I3DAnimationClip Entry => entryAnim;
	internal void SetComponent(NormalSceneObject3D normalSceneObject3D)
	{
		Component = normalSceneObject3D;
	}

	public List<I3DAnimationClip> Strong => strongAnimations;
	/// <summary>
	/// Runs parallel to Strong, with one provider per strong clip at the same index.
	/// </summary>
	public List<IPropertiesProvider> StrongProperties = new List<IPropertiesProvider>();

	public I3DAnimationClip Exit => exitAnim;

	public NormalSceneObject3D Component { get; private set; }

	/// <summary>
	/// The Unity null check also counts a destroyed Component as destroyed.
	/// </summary>
	public bool Destroyed => !Component || Component.MarkAsDestroyed;

	internal void SaveFile()
	{
		Component.GetConfigFile();
	}

	/// <summary>
	/// The base starts from the current world pose and the offsets start at zero, so building the
	/// object does not move the transform.
	/// </summary>
	public AnimateTransformAnimate(Transform transform)
	{
		this.transform = transform;
		this.basePosition = transform.position;
		this.baseRotation = transform.eulerAngles;
	}
	private readonly Transform transform;
	private I3DAnimationClip entryAnim;
	private I3DAnimationClip exitAnim;
	private List<I3DAnimationClip> strongAnimations = new List<I3DAnimationClip>();

	/// <summary>
	/// Set by Mark and used as the preferred start of the next created clip.
	/// </summary>
	float markedTime;
	/// <summary>
	/// Preferred length in seconds of a newly created clip. A narrower free gap shortens it.
	/// </summary>
	private static float CONST_DURATION = .5f;
	public IPropertiesProvider EntryProperty;
	public IPropertiesProvider ExitProperty;
	public void UnEditClipIfClipInEdit()
	{
	}

	public void DestroyStateChanged()
	{
		animStateChanged();
	}



	/// <summary>
	/// A timeline exists only while at least one clip exists and the component is not destroyed.
	/// </summary>
	void animStateChanged()
	{
		if (hasAnimate && !Destroyed) VisionAnimateScriptCenter.CreateOrUpdateTimeline(this);
		else VisionAnimateScriptCenter.RemoveTimeline(this);
	}

	void enumerateobjects(Action<I3DAnimationClip> func)
	{
		if (entryAnim != null) func(entryAnim);
		for (int i = 0; i != strongAnimations.Count; ++i) func(strongAnimations[i]);
		if (exitAnim != null) func(exitAnim);
	}
	/// <summary>
	/// Start and end are assigned before ReloadParameters, and the properties provider is fetched
	/// from the finished clip.
	/// </summary>
	I3DAnimationClip createNew(AnimationInfo info, out IPropertiesProvider provider, float min = 0, float max = int.MaxValue)
	{
		float start = markedTime;
		float duration = CONST_DURATION;
		var range = DesirveRange(min, max, start, duration);
		var anim = VisionAnimateScriptCenter.CreateAnimate(info);
		anim.Component = this;
		anim.AnimateClip.start = range.x;
		anim.AnimateClip.end = range.y;
		anim.ReloadParameters();
		provider = VisionAnimateScriptCenter.GetPropertiesProvider(anim);
		EvravelDebug.LogWarning($"{min}->{max} RES: {anim.AnimateClip.start} , {anim.AnimateClip.end}");
		return anim;
	}

	/// <summary>
	/// Shrinks the gap by 0.01 at each end, caps the length at the gap, and slides the clip inside
	/// it. For min 0, max 10 and start 9.8, the bounds become 0.01 and 9.99, the end becomes
	/// min(10.3, 9.99) = 9.99, and the result is (9.49, 9.99). A start of 0 gives (0.01, 0.51).
	/// </summary>
	Vector2 DesirveRange(float min, float max, float start, float preferDuration)
	{
		// avoidable out of range
		min += 0.01f;
		max -= 0.01f;
		// A gap narrower than 0.02 turns over after shrinking. Min 5 and max 5 become 5.01 and
		// 4.99, and the swap gives (4.99, 5.01).
		if (min > max)
		{
			var temp = max;
			max = min;
			min = temp;
		}
		var duration = Mathf.Min(max - min, preferDuration);
		if (start < min) return new Vector2(min, min + duration);
		if (start > max) return new Vector2(max - duration, max);
		var end = Mathf.Min(start + duration, max); // 修复start + duration 会大于" max "的bug
		return new Vector2(end - duration, end);
	}

	/// <summary>
	/// The exit clip may start no earlier than the latest end of the entry clip and of all strong
	/// clips. An exit clip that already exists keeps its range and only gets the new info.
	/// </summary>
	void SetOrAddExitAnim(AnimationInfo anim)
	{
		float min = 0;
		if (entryAnim != null) min = entryAnim.AnimateClip.end;
		if (Strong.Count > 0)
		{
			var ends = Strong.ConvertAll<float>(s => s.AnimateClip.end).ToArray();
			var max = Mathf.Max(ends);
			min = Mathf.Max(min, max);
		}
		if (exitAnim == null)
		{
			exitAnim = createNew(anim, out ExitProperty, min, 65535f);
		}
		exitAnim.AnimateClip.AnimationInfo = anim;
	}

	/// <summary>
	/// A strong clip that covers markedTime is reused and only gets new info. If the entry or exit
	/// clip covers that time instead, a message box is shown and nothing changes.
	/// </summary>
	void SetOrAddStrongAnim(AnimationInfo anim)
	{
		I3DAnimationClip strongAnimation = strongAnimations.Find(a => a.AnimateClip.PointIn(markedTime));
		if (strongAnimation == null)
		{
			if (entryAnim != null && entryAnim.AnimateClip.PointIn(markedTime)) strongAnimation = Entry;
			else if (exitAnim != null && exitAnim.AnimateClip.PointIn(markedTime)) strongAnimation = Exit;
			if (strongAnimation != null)
			{
				MessageBox.Show("无法创建动画,原因是: 与出场或退场动画有交集");
				return;
			}
		}
		if (strongAnimation == null)
		{
			// Finds the free gap around markedTime. For strong clips [1,2] and [5,6] with
			// markedTime 3, the ends become {2} and the starts become {5}, so the new clip falls
			// in (2.01, 4.99) and becomes (3, 3.5).
			var startOfStrongs = this.Strong.ConvertAll<float>(s => s.AnimateClip.start);
			var endsOfStrongs = this.Strong.ConvertAll<float>(s => s.AnimateClip.end);
			if (exitAnim != null) startOfStrongs.Add(exitAnim.AnimateClip.start);
			if (entryAnim != null) endsOfStrongs.Add(entryAnim.AnimateClip.end);
			float min = 0; // default : animStartTime
			float max = int.MaxValue; //default : animEndTime
			endsOfStrongs.RemoveAll(t => t > markedTime);
			startOfStrongs.RemoveAll(t => t < markedTime);
			if (startOfStrongs.Count > 0) max = Mathf.Min(startOfStrongs.ToArray());
			if (endsOfStrongs.Count > 0) min = Mathf.Max(endsOfStrongs.ToArray());
			strongAnimation = createNew(anim, out var prop_provider, min, max);
			// Both lists grow together, so their indices stay matched.
			strongAnimations.Add(strongAnimation);
			StrongProperties.Add(prop_provider);
		}
		strongAnimation.AnimateClip.AnimationInfo = anim;
	}

	/// <summary>
	/// The entry clip must end no later than the earliest start of the exit clip and of all strong
	/// clips, and it starts at or after 0.
	/// </summary>
	void SetOrAddEntryAnim(AnimationInfo anim)
	{
		float max = int.MaxValue;
		if (exitAnim != null) max = exitAnim.AnimateClip.start;
		if (Strong.Count > 0)
		{
			var starts = Strong.ConvertAll<float>(s => s.AnimateClip.start).ToArray();
			var min = Mathf.Min(starts);
			max = Mathf.Min(max, min);
		}
		if (entryAnim == null)
		{
			entryAnim = createNew(anim, out this.EntryProperty, 0, max);
		}
		entryAnim.AnimateClip.AnimationInfo = anim;
	}

	/// <summary>
	/// A null info returns before the state update. Unknown type strings are logged, but the state
	/// is still refreshed.
	/// </summary>
	internal void UpdateAnimate(AnimationInfo anim)
	{
		if (anim == null)
		{
			EvravelDebug.LogWarning("Cannot add empty sc to this object");
			return;
		}
		string type = anim.Type;
		switch (type)
		{
			case "出场动画":
				SetOrAddEntryAnim(anim);
				break;
			case "强调动画":
				SetOrAddStrongAnim(anim);
				break;
			case "退场动画":
				SetOrAddExitAnim(anim);
				break;
			case "Clear":
				ClearAnimAtThisTime();
				break;
			default:
				EvravelDebug.LogError("Unknow Type:" + type);
				break;
		}
		animStateChanged();
	}

	/// <summary>
	/// Uses the current player time, not markedTime. It removes at most one clip, checking entry,
	/// then exit, then the first covering strong clip together with its provider.
	/// </summary>
	private void ClearAnimAtThisTime()
	{
		var now = Player.Time.time;
		if (Entry != null && Entry.AnimateClip.PointIn(now))
		{
			this.entryAnim = null;
			return;
		}
		if (Exit != null && Exit.AnimateClip.PointIn(now))
		{
			this.exitAnim = null;
			return;
		}
		var clip = Strong.Find(a => a.AnimateClip.PointIn(now));
		if (clip != null && clip.AnimateClip.PointIn(now))
		{
			int index = Strong.IndexOf(clip);
			if (index >= 0 && index < StrongProperties.Count) StrongProperties.RemoveAt(index);
			Strong.Remove(clip);
			return;
		}
	}

	internal void Mark()
	{
		markedTime = Player.Time.time;
	}

	/// <summary>
	/// False at or before the entry start and at or after the exit end. For example, with an entry
	/// start of 2, a time of 2 returns false.
	/// </summary>
	internal bool CanAnimate()
	{
		var time = Player.Time.time;
		if (Entry != null && Entry.AnimateClip.start >= time) return false;
		if (Exit != null && Exit.AnimateClip.end <= time) return false;
		return true;
	}

	public void Cancel()
	{
		UnityEngine.Object.Destroy(transform.gameObject);
		EvravelDebug.Log("直接使用此方案取消放置不太友好");
	}

	public void Comfirm()
	{
	}

	public Vector3 GetEulerAngles()
	{
		return EulerAngles;
	}

	public Vector3 GetPosition()
	{
		return Position;
	}

	/// <summary>
	/// Each axis is clamped to 0.01 through 100, the same range SetLocalScale enforces.
	/// </summary>
	public Vector3 GetScale()
	{
		var scale_ps = transform.localScale;
		scale_ps.x = Mathf.Clamp(scale_ps.x, 0.01f, 100f);
		scale_ps.y = Mathf.Clamp(scale_ps.y, 0.01f, 100f);
		scale_ps.z = Mathf.Clamp(scale_ps.z, 0.01f, 100f);
		return scale_ps;
	}

	/// <summary>
	/// Always returns a unit box centered half a unit up, which spans y from 0 to 1.
	/// </summary>
	public Bounds ReComputeBounds()
	{
		return new Bounds(Vector3.up * 0.5f, Vector3.one);
	}

	public void SetEulerAngles(Vector3 angle)
	{
		this.EulerAngles = angle;
	}

	public void SetLocalScale(Vector3 scale)
	{
		scale.x = Mathf.Clamp(scale.x, 0.01f, 100f);
		scale.y = Mathf.Clamp(scale.y, 0.01f, 100f);
		scale.z = Mathf.Clamp(scale.z, 0.01f, 100f);
		transform.localScale = scale;
	}

	public void SetPosition(Vector3 position)
	{
		this.Position = position;
	}
}

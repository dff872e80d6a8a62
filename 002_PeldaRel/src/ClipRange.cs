/*
 * Models timeline clips as time ranges and supplies the range maths used to place them. It
 * provides overlap tests, clamping of a clip or range into an allowed window, finding the clip at
 * a time or the free gap around it, and choosing where a new clip starts. Every overlap check uses
 * strict comparisons, so ranges that only touch at an endpoint are not crossing. TestCreatePoint
 * reads the editor's timeline view to decide where to search.
 */
using PeldaRel;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public  abstract class ClipRange
{
    public int version;

	public int TimelineID;
	public int ObjectID;
	public int editorAuth;
	protected ClipRange()
	{
		// Taken from the clock ticks, so clips built within the same tick share an ObjectID.
		ObjectID = (int)((DateTime.Now).Ticks % int.MaxValue);
	}
	public virtual float start { get; set; }
	public virtual float end { get; set; }
	public override string ToString()
	{
		return string.Format("({0},{1}), {2}@{3}", start.ToString("F"), end.ToString("F"), TimelineID, ObjectID);
	}

	/// <summary>
	/// Expects t1 ≤ t2, since t1 is the lower bound when this clip's ends are tested against (t1,
	/// t2).
	/// </summary>
	public bool Cross(float t1, float t2)
	{
		if (PointIn(t1) || PointIn(t2))
			return true;
		if (pointIn(t1, t2, start) || pointIn(t1, t2, end))
			return true;
		return false;
	}
	/// <summary>
	/// Because the bounds are strict, exactly equal ranges such as (1,3) and (1,3) return false:
	/// every end lies on a bound, not inside one.
	/// </summary>
	public bool Cross(ClipRange other)
	{
		if (PointIn(other.start) || PointIn(other.end))
			return true;
		if (other.PointIn(this.start) || other.PointIn(this.end))
			return true;
		return false;
	}
	public bool PointIn(float time)
	{
        return pointIn(start, end, time);
	}

    private bool pointIn(float start, float end, float time)
    {
        return time > start && time < end;
    }
}

public abstract class ContentRange : ClipRange
{
    internal abstract string GetDisplayText();
}


public static class ClipRangeHelper
{
    public static void Adjust<T>(this T clip, RangeF allowRange) where T:ClipRange
    {
        var duab = allowRange.Max - allowRange.Min;
        var duba1 = clip.GetDuration();
        duba1 = Math.Min(duab, duba1);
        var tx1 = allowRange.Max - duba1;
        tx1 = Mathf.Min(clip.start, tx1);
        clip.start = tx1;
        clip.end = tx1 + duba1;
    }
    /// <summary>
    /// Shrinks the preferred range to the allowed length, then pulls it left only far enough to end
    /// at allowRange.Max. Allow (0,10) with preferred (8,12) gives length 4 and start min(8, 6) =
    /// 6, so the result is (6,10). Preferred (-3,2) stays (-3,2), since only the upper bound is
    /// enforced.
    /// </summary>
    public static RangeF adjust(this RangeF allowRange, RangeF prefferRange)
    {
        var A2 = allowRange.Max - allowRange.Min;
        var A3 = prefferRange.Max - prefferRange.Min;
        A3 = Math.Min(A2, A3);
        var tx1 = allowRange.Max - A3;
        tx1 = Mathf.Min(prefferRange.Min, tx1);
        return new RangeF()
        {
            Min = tx1,
            Max = tx1 + A3
        };
    }

    public static T Test<T>(this List<T> lst, float point, out float min, out float max) where T : ClipRange
    {
        // min and max start at 0 and 65535 and narrow to the nearest clip end at or before point
        // and the nearest clip start at or after it. For clips (1,2) and (5,6) at point 3, the
        // result is null with min 2 and max 5. A clip containing the point, ends included, is
        // returned at once.
        min = 0;
        max = ushort.MaxValue;
        if (lst == null)
            return null;
        var length = lst.Count;
        for (int i = 0; i < length; i++)
        {
            var item = lst[i];
            if (item.start <= point && item.end >= point)
            {
                return item;
            }
            if (item.end <= point)
                min = Mathf.Max(min, item.end);
            else if (item.start >= point)
                max = Mathf.Min(item.start, max);
        }
        return null;
    }

    internal static bool IsExistClip<T>(this List<T> list, float start,float end, out T clip) where T : ClipRange
    {
        clip = null;
        float dis = 0;
        for (int i = 0, l = list.Count; i < l; i++)
        {
            // Keeps the earliest-starting clip among those whose start lies in [start, end].
            if (list[i].start >= start && list[i].start <= end)
            {
                if (list[i].start < dis || dis == 0)
                {
                    dis = list[i].start;
                    clip = list[i];
                }
            }
        }
        return clip != null;
    }

    public static float TestCreatePoint<T>(this List<T> lst,float duration=0.2f) where T:ClipRange
    {
        var sys = PeldaRelEditor.Editor.TimelineSystem;
        var start = sys.RepresentStart;
        if (lst == null || lst.Count==0)
        {
            return start;
        }
        T lastHit =null;
        float min = 0;
        float max;
        bool hitted = false;
        bool hitted2 = false;
        float res=-1;
        float res2 = -1;
        // call stores the hit clip and the gap bounds in the captured lastHit, min and max. It
        // succeeds only when t lies outside every clip and the gap is longer than duration.
        Func<float, bool> call = (t) =>
        {
            lastHit = lst.Test(t, out min, out max);
            if (lastHit != null)
                return false;
            if (max - min > duration)
            {
                return true;
            }
            return false;
        };
        

        if (call(start))
        {
            hitted = true;
            res = start;
        }
        if (lastHit != null && !hitted)
        {
            start = lastHit.end + 0.001f;
            if (call(start))
            {
                hitted = true;
                res = start;
            }
        }
        //鼠标停留处搜寻一遍
        var next = sys.Pointer2RepresentTime + sys.RepresentStart;
        if (call(next))
        {
            hitted2 = true;
            res2 = min;
        }
        if (lastHit != null && !hitted2)
        {
            next = lastHit.end + 0.001f;
            if (call(next))
            {
                hitted2 = true;
                res2 = min;
            }
        }
        // The pointer result wins over the view-start result, and with no room found, the latest
        // clip end is used. With clips (0,1) and (3,4), duration 0.2 and pointer time 2, the gap
        // (1,3) is free, so 1 is returned.
        if (hitted2)
        {
            return res2;
        }
        if (hitted)
        {
            return res;
        }
        return Mathf.Max(lst.Select(i => i.end).ToArray());
    }
}

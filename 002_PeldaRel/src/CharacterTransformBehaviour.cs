/*
 * Keeps the role's movement paths and edits them from the editor, while NormalTransformAnimate
 * plays them back on seek. Each path is a CharacterMotivate holding timed position and rotation
 * keys. UpdateRoleData writes a target's pose into the path covering a time, into a key close to
 * that time, or onto the last path before it. AddRotate records a turn either inside an existing
 * path or as a new two-key path spanning a short window. Query methods report which path lies
 * under a time and whether the pose may be dragged freely. onInitialized must run before Seek,
 * TryHit or Flash, which all use tranAnimator.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterTransformBehaviour : CharacterBehaviourComponent<CharacterMotivate>
{
    NormalTransformAnimate tranAnimator;
    /// <summary>
    /// Length in seconds of a turn window; half of it (0.125 s) is the tolerance used around a
    /// time.
    /// </summary>
    static readonly float turnaroundSpeed = 0.25f;
    /// <summary>
    /// Keys within 0.1 s of a time are treated as the key at that time.
    /// </summary>
    float missrange = 0.1f;

    #region Life Cycle

    protected override void onInitialized()
    {
        tranAnimator = new NormalTransformAnimate(Role);
        tranAnimator.SetCtrl(this);
    }

    public void Remove(CharacterMotivate path)
    {
        GetList().Remove(path);
    }

    #endregion Life Cycle

    #region 转向测试

    public override void Seek(float time)
    {
        tranAnimator.Seek(time);
    }

    public CharacterMotivate TryHit(float time)
    {
        if (tranAnimator.TryGetPathData(time, out CharacterMotivate data))
        {
            return data;
        }
        return null;
    }

    public CharacterMotivate TryHit() => TryHit(Player.Time.time);


    internal void AddRotate(float time, Quaternion from, Quaternion to)
    {

        float now = time;
        // Keeps paths that start at least 0.125 s before now or end at least 0.125 s after now.
        // For now=2, that is start <= 1.875 or end >= 2.125.
        var turnAraounds = GetListClone().Where(path => path.start <= (now - 0.5f * turnaroundSpeed) || path.end >= (now + 0.5f * turnaroundSpeed)).ToArray();
        if (turnAraounds != null && turnAraounds.Length > 0)
        {
            CharacterMotivate data;
            if (turnAraounds.Length == 1)
            {
                data = turnAraounds[0];
                data.version++;
                // The whole path lies before now, so its final rotation becomes the new heading.
                if (data.start < now && data.end < now)
                {
                    data.Keys.Last().rotation = to;
                    return;
                }
                // The path has not started yet, so its first rotation is replaced instead.
                if (now < data.start)
                {
                    data.Keys.First().rotation = to;
                    return;
                }

                // Keys within 0.125 s of now are candidates. The nearest one takes the rotation,
                // and if none is close enough, a key is added at now using the current position.
                var keys = data.Keys.Where(k => Mathf.Abs(k.time - now) < 0.5 * turnaroundSpeed).ToList();
                if (keys.Count > 1)
                {
                    keys.Sort((x, y) => Mathf.Abs(x.time - now).CompareTo(Mathf.Abs(y.time - now)));
                    keys[0].rotation = to;
                }
                else if (keys.Count == 1)
                {
                    keys[0].rotation = to;
                }
                else
                {
                    data.Keys.Add(new RoleNaviPathKey()
                    {
                        time = now,
                        position = transform.position,
                        rotation = to,
                    });
                }
            }
            else
            {
                // With two or more matches, only the first two in list order are used. The gap
                // between the first's end and the second's start becomes the turn: an end of 3 and
                // a start of 5 turn from 3 to 5. If they overlap, the first's start and the
                // second's end are used instead.
                float end = turnAraounds[0].end;
                float start = turnAraounds[1].start;
                if (end > start)
                {
                    //从新设置方向
                    end = turnAraounds[0].start;
                    start = turnAraounds[1].end;
                }
                CreateNewTurnaroundOrder(from, to, end, start);
            }
        }
        else
        {
            createRotateToCurrent(from, to);
        }
    }

    /// <summary>
    /// Both keys use the current position, so the new path only rotates the role from one heading
    /// to the other.
    /// </summary>
    private void CreateNewTurnaroundOrder(Quaternion from, Quaternion to, float start, float end)
    {
        CharacterMotivate newData = new CharacterMotivate();
        newData.Keys.Add(new RoleNaviPathKey()
        {
            time = start,
            position = transform.position,
            rotation = from,
        });
        newData.Keys.Add(new RoleNaviPathKey()
        {
            time = end,
            position = transform.position,
            rotation = to,
        });
        GetList().Add(newData);
    }

    private void createRotateToCurrent(Quaternion from, Quaternion to)
    {
        // Uses the player's current time rather than the time passed to AddRotate. At time 4 the
        // turn runs from 3.875 to 4.0.
        float start = Player.Time.time - turnaroundSpeed * 0.5f;
        float end = start + turnaroundSpeed * 0.5f;

        CreateNewTurnaroundOrder(from, to, start, end);
    }

    internal void UpdateRoleData(float time, Transform target)
    {
        CharacterMotivate pathdata;
        RoleNaviPathKey key;
        if (tryGetPathData(time, out pathdata))
        {
            //在时间点前后的时间段中可以找到合适的关键帧
            pathdata.version++;
            // A single-key path has its pose overwritten but keeps its key time.
            if (pathdata.Keys.Count == 1)
            {
                pathdata.Keys[0].position = target.position;
                pathdata.Keys[0].rotation = target.rotation;
                return;
            }
            if (pathdata.Keys.Count > 1)
            {
                //两个关键帧之间

                RoleNaviPathKey foundKey;
                // A key within 0.1 s takes the pose and is moved to the exact time. Otherwise a
                // new key is appended to the end of the key list.
                if (tryFindCloseKeyFrom(pathdata, time, out foundKey))
                {
                    foundKey.position = target.position;
                    foundKey.rotation = target.rotation;
                    foundKey.time = time;
                }
                else
                {
                    RoleNaviPathKey newKey = new RoleNaviPathKey()
                    {
                        time = time,
                        position = target.position,
                        rotation = target.rotation
                    };
                    pathdata.Keys.Add(newKey);
                }
                return;
            }
        }

        // No path covers the time, so the pose goes onto the path found by TryFindLastPathKey. If
        // that lookup fails, a new path is added instead, holding a key from this transform only
        // when time is 0, and the target's pose is not written.
        if ((tranAnimator.TryFindLastPathKey(time, out pathdata) == false))
        {
            if (pathdata != null)
                pathdata.version++;
            pathdata = new CharacterMotivate();
            if (time == 0)
            {
                pathdata.Keys.Add(new RoleNaviPathKey()
                {
                    time = 0,
                    position = transform.position,
                    rotation = transform.rotation
                });
            }
            GetList().Add(pathdata);
            return;
        }
        key = new RoleNaviPathKey()
        {
            time = time,
            position = target.position,
            rotation = target.rotation
        };
        pathdata.Keys.Add(key);
    }

    private bool tryFindCloseKeyFrom(CharacterMotivate path, float time, out RoleNaviPathKey key)
    {
        key = null;
        for (int i = 0; i < path.Keys.Count; i++)
        {
            if (CloseTo(path.Keys[i].time, time))
            {
                key = path.Keys[i];
                return true;
            }
        }
        return false;
    }

    private bool CloseTo(float timeorigin, float time)
    {
        return Mathf.Abs(time - timeorigin) < missrange;
    }

    internal void AsignNewPosition()
    {
        // Only when there is exactly one path is it reset to a single key at time 0 holding the
        // role's current pose.
        var path = GetListClone();
        if (path != null && path.Count == 1)
        {
            var data = path[0];
            data.Keys.Clear();
            data.Keys.Add(new RoleNaviPathKey()
            {
                time = 0,
                position = Role.transform.position,
                rotation = Role.transform.rotation,
            });
        }
    }

    internal bool CanDragMovePosition()
    {
        return GetList() != null && NotSetablePath();
    }

    public void Flash(Vector3 position, Quaternion rotation)
    {
        tranAnimator.Flash(position, rotation);
    }

    private bool NotSetablePath()
    {
        var navigations = GetList();
        // True when there are no paths, or when there is one path with one key, meaning the role
        // has a single fixed pose.
        return navigations.Count == 0
            || (navigations.Count == 1
            && (navigations[0] as CharacterMotivate).Keys.Count == 1);
    }

    /// <summary>
    /// Returns the path covering the time, or adds and returns a new empty path.
    /// </summary>
    internal CharacterMotivate GetPathData(float time)
    {
        if (tryGetPathData(time, out CharacterMotivate data))
        {
            return data;
        }
        else
        {
            CharacterMotivate path = new CharacterMotivate();
            GetList().Add(path);
            return path;
        }
    }

    public bool TryGetPath(float time, out CharacterMotivate pathData)
    {
        return tryGetPathData(time, out pathData);
    }
    bool tryGetPathData(float time, out CharacterMotivate pathdata)
    {
        pathdata = null;
        foreach (var path in GetList())
        {
            // Both ends are inclusive, and the first covering path in list order is returned.
            if (path.start <= time && path.end >= time)
            {
                pathdata = path as CharacterMotivate;
                return true;
            }
        }
        return false;
    }

    internal bool CanEditAt(float time)
    {
        var path = GetList();
        // Checks against the player's current time, not the time argument.
        if (path.Find(x => x.PointIn(Player.Time.time)) != null)
        {
            return true;
        }
        // Looks at the next 0.5 s (twice turnaroundSpeed). Editing is allowed when no path crosses
        // that span, or when the only one crossing is a single-key path starting at 0.
        var crossedData = path.FindAll(x => { return x.Cross(Player.Time.time, Player.Time.time + turnaroundSpeed * 2); });
        if (crossedData.Count == 1
            && (crossedData[0] as CharacterMotivate).Keys.Count == 1
            && crossedData[0].start == 0)
        {
            return true;
        }
        if (crossedData.Count == 0)
        {
            return true;
        }
        return false;
    }

    #endregion 转向测试
}

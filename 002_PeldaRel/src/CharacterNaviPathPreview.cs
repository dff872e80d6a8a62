/*
 * Draws the selected character's navigation path with a LineRenderer held by one scene instance.
 * Start registers that instance and hides it. ActivePreview sets the role and redraws. Update
 * hides the preview once the role is no longer selected. Redraw copies the role's motivate paths,
 * orders them by start time, and joins all their keys into one line raised 0.32 units.
 */
using Evravel;
using System;
using System.Collections.Generic;
using UnityEngine;
using Vision.MovieDirector;

/// <summary>
/// 角色导航线绘制
/// </summary>
public class CharacterNaviPathPreview : MonoBehaviour
{
    private static CharacterNaviPathPreview singleinstance;
    [SerializeField]
    private LineRenderer line;
    private CharacterBehaviour role;

    private void Start()
    {
        singleinstance = this;
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        singleinstance = this;
    }

    private void OnDisable()
    {
        role = null;
    }
    private void Update()
    {
        if (!role.isSelected)
        {
            DisablePreview();
        }
    }
    /// <summary>
    /// A line is drawn only with more than two points. For example, two paths with one key each
    /// give two points, so the line is cleared and hidden.
    /// </summary>
    private void Redraw()
    {
        gameObject.SetActive(role);
        if (role)
        {
            List<Vector3> points = new List<Vector3>();
            List<CharacterMotivate> list = role.TransCtrl.GetListClone(); // 线的绘制不会影响数据
            if (list != null && list.Count > 0)
            {
                list.Sort(this.sortNavPathByStartTime);
                foreach (var v in list)
                {
                    v.version++;
                    points.AddRange(v.Keys.ConvertAll(k => k.position + Vector3.up * 0.320f));
                }
                int max = points.Count;
                if (max > 2)
                {
                    line.positionCount = max;
                    line.SetPositions(points.ToArray());
                    return;
                }
            }
        }

        line.positionCount = 0;
        gameObject.SetActive(false);
    }

    private int sortNavPathByStartTime(CharacterMotivate x, CharacterMotivate y)
    {
        return x.start.CompareTo(y.start);
    }

    /// <summary>
    /// Does nothing until an instance has run Start. Any later call replaces the previewed role.
    /// </summary>
    internal static void ActivePreview(CharacterBehaviour ctrl)
    {
        if (singleinstance)
        {
            singleinstance.role = ctrl;
            singleinstance.Redraw();
        }
    }
    internal static void DisablePreview()
    {
        singleinstance.gameObject.SetActive(false);
    }
}

using System.Collections.Generic;
using ExAsset;
using UnityEngine;
using PeldaRel;

/// <summary>
/// Creates the animation clips of 3D objects from their AnimationInfo and keeps one timeline row
/// per animated object.
/// </summary>
public static class VisionAnimateScriptCenter
{
    static readonly IAnimScReateFactory factory = new ASRF_T01_DefaultCreate();

    static readonly Dictionary<AnimateTransformAnimate, AnimateTransformAnimateTimelineBinder> binders = new Dictionary<AnimateTransformAnimate, AnimateTransformAnimateTimelineBinder>();

    /// <summary>
    /// The clip class is named by info.Class; an unknown class gives null.
    /// </summary>
    public static I3DAnimationClip CreateAnimate(AnimationInfo info)
    {
        var anim = factory.Create(info.Class);
        if (anim == null)
        {
            EvravelDebug.LogError($"未知的动画脚本:{info.Class}");
            return null;
        }
        if (anim.AnimateClip == null)
        {
            anim.AnimateClip = new AnimateInfoClip();
        }
        anim.AnimateClip.AnimationInfo = info;
        return anim;
    }

    public static IPropertiesProvider GetPropertiesProvider(I3DAnimationClip anim)
    {
        return anim as IPropertiesProvider;
    }

    /// <summary>
    /// Gives the object a timeline row on first use and redraws its clips.
    /// </summary>
    public static void CreateOrUpdateTimeline(AnimateTransformAnimate target)
    {
        if (!binders.TryGetValue(target, out var binder))
        {
            var timeline = UIMgr.Load<TimelineAutoType>(PeldaRelEditor.Editor.TimelineGUI.Rect);
            binder = timeline.gameObject.AddComponent<AnimateTransformAnimateTimelineBinder>();
            binder.SetTimeline(timeline);
            binder.SetTarget(target);
            binders.Add(target, binder);
        }
        binder.SetDirty();
    }

    public static void RemoveTimeline(AnimateTransformAnimate target)
    {
        if (binders.TryGetValue(target, out var binder))
        {
            binders.Remove(target);
            binder.Release();
            Object.Destroy(binder);
        }
    }
}

/*
 * Drives a character's Unity Animator from timeline motion clips. Init loads animation-state
 * metadata from the role's source data, falling back to the controller's clips, and publishes the
 * visible trigger names as the role's motions. Prepare and Seek find the motion clip covering a
 * time and hand it to the animator updater, either as an immediate jump or a smooth transition, or
 * switch to idle when no clip covers it. Editing helpers add new motion clips built from those
 * states and, when a movement path is created without a covering motion, can ask the user whether
 * to add one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evravel.Data.Character;
using UnityEngine;
using PeldaRel.UI;

[AddComponentMenu("__hide__/角色动画控制组件")]
public class CharacterMotionBehaviour : CharacterBehaviourComponent<CharacterMotion>
{
    float animateTime;
    float addmotionTime;
    string updatedAnimName = string.Empty;
    string flashPose = string.Empty;
    Animator[] animators;
    UnityAnimatorUpdator m_AnimUpdater;

    /// <summary>
    /// Built on first access from the Animator on this object; the child Animators are gathered
    /// into animators at the same moment.
    /// </summary>
    UnityAnimatorUpdator AnimUpdater
    {
        get
        {
            if (m_AnimUpdater == null)
            {
                Animator speaker = this.GetComponent<Animator>();
                animators = this.GetComponentsInChildren<Animator>();
                m_AnimUpdater = new UnityAnimatorUpdator(speaker, this);
            }

            return m_AnimUpdater;
        }
    }

    /// <summary>
    /// Metadata used to resolve motion names; null until Init or ReloadAnimatoinStates creates it,
    /// so name lookups need one of those to have run.
    /// </summary>
    List<AnimationStateInfo> AnimationStates;

    #region 功能函数

    protected override void onInitialized()
    {
    }

    public override void Init(VisionCharacter data)
    {
        loadAnimationStates();
        // Only trigger parameters become motions, and names starting with "_hide" stay internal:
        // triggers Wave, Jump and _hide_blink give Motions [Wave, Jump].
        var parameters = AnimUpdater.GetAnimator().parameters.Where(param => param.type == AnimatorControllerParameterType.Trigger).Where(param => !param.name.StartsWith("_hide")).ToArray();
        Role.Motions = new string[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            Role.Motions[i] = parameters[i].name;
        }
    }

    public List<string> TestAnimateFeatures()
    {
        var features = new List<string>();
        AnimatorControllerParameter[] parameters = AnimUpdater.GetAnimator().parameters;
        // The controller feature is always reported; mouthshape and blink are added only when the
        // named parameter exists with the expected type.
        features.Add("trigger-animator-controller");
        AnimatorControllerParameter parameter;
        parameter = parameters.FirstOrDefault(p => p.name == "_hide_speaking");
        if (parameter != null && parameter.type == AnimatorControllerParameterType.Bool)//兼容v0.1 框架驱动口型框架
        {
            features.Add("mouthshape");
        }
        parameter = parameters.FirstOrDefault(p => p.name == "_hide_blink");
        if (parameter != null && parameter.type == AnimatorControllerParameterType.Trigger)//兼容v0.1 眨眼动画框架驱动
        {
            features.Add("blink");
        }

        return features;
    }
    #endregion

    #region 播放流程

    public override void Prepare()
    {
        // Snaps the animator straight to the clip under the current player time, or to idle,
        // before the updater is marked ready to play.
        updatedAnimName = string.Empty;
        float time = Player.Time.time;
        CharacterMotion clip = GetMotionClipAt(time);
        if (clip != null)
        {
            AnimUpdater.Flash(clip, time);
        }
        else
        {
            AnimUpdater.Idle(true, time);
        }
        AnimUpdater.GetReadyPlaying();
    }

    public override void Seek(float time) => SeekAnimate(time);


    public override void QuitPlay()
    {
        flashPose = string.Empty;
        AnimUpdater.FinishedPlaying();
    }
    #endregion

    #region 内部方法

    internal virtual string GetDefaultMotion()
    {
        return Role.ReferenceFile.GetBaseMotion();
    }

    /// <summary>
    /// The list is replaced only when the new source has entries; a null or empty source keeps the
    /// current states and logs only if there were none to keep.
    /// </summary>
    internal virtual void ReloadAnimatoinStates(ResourceContentCharacter reschar)
    {
        if (AnimationStates == null)
        {
            AnimationStates = new List<AnimationStateInfo>();
        }
        if (reschar.animationInfos != null && reschar.animationInfos.Count > 0)
        {
            AnimationStates.Clear(); ;
            AnimationStates.AddRange(reschar.animationInfos);
        }
        else
        {
            if (AnimationStates.Count == 0)
            {
                EvravelDebug.Log("error loading animation infos because source dat is empty");
            }
        }
    }

    void loadAnimationStates()
    {
        // Any failure here, including a missing source or a null animationInfos making AddRange
        // throw, falls back to one state per clip in the runtime controller.
        AnimationStates = new List<AnimationStateInfo>();
        try
        {
            if (Role.Source == null)
            {
                EvravelDebug.LogError("无法获取数据源, 为动画列表做准备");
                throw new System.Exception("角色动画信息数据缺失.");
            }
            ResourceContentCharacter data = Role.Source;
            AnimationStates.AddRange(data.animationInfos);

        }
        catch
        {
            foreach (AnimationClip clip in AnimUpdater.GetAnimator().runtimeAnimatorController.animationClips)
            {
                AnimationStates.Add(new AnimationStateInfo(clip));
            }
        }
    }

    internal void MarkNewStart(float time)
    {
        addmotionTime = time;
    }

    internal void AddMotion(string motionName, float start = -1)
    {
        if (!tryFindAnimationState(motionName, out AnimationStateInfo state))
        {
            EvravelDebug.LogError($"没有为{motionName}找到动画的元数据, 无法创建新的动画");
            return;
        }
        // A negative start means the current player time, and the clip lasts exactly the state's
        // length: start 2 with a 1.5 s state spans 2 to 3.5.
        if (start < 0)
        {
            start = Player.Time.time;
        }
        float end = start + state.destinationState.length;
        AddAnimationClip(state, start, end);
    }

    internal void AddMotion(string motionName, float start, float end)
    {
        // Unlike the other overload, the end is taken as given rather than derived from the
        // animation length.
        tryAddAnimByAnimName(motionName, start, end);
    }

    public bool tryFindAnimationState(string animName, out AnimationStateInfo info)
    {
        // The first state whose name matches wins.
        info = AnimationStates.FirstOrDefault(state => state.isNameEquals(animName));
        if (info == null)
        {
            return false;
        }
        return true;
    }

    void SeekAnimate(float time)
    {
        // Inactive objects are skipped. During playback the updater blends smoothly into the clip,
        // while scrubbing jumps directly to the pose; exceptions are logged so a bad seek does not
        // stop the timeline.
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }
        if (AnimUpdater == null)
        {
            EvravelDebug.LogError("Anim Updator is null");
            return;
        }
        try
        {
            CharacterMotion clip = GetMotionClipAt(time);
            if (clip != null)
            {
                if (Player.isPlaying)
                    AnimUpdater.Smooth(clip, time);
                else
                {
                    AnimUpdater.Flash(clip, time);
                }
            }
            else
            {
                AnimUpdater.Idle(Player.isPlaying, time);
            }

            //贴图烘焙碰撞体, 实时更新;如果在输出视频, 就不更新;
            if (!VideoOutputUtil.isVideoRendering)
            {
                // Each skinned cast's mesh collider is rebaked so it follows the pose just
                // applied.
                foreach (var item in Role.CastsSkinned)
                {
                    item.RebakeMeshCollider();
                }
            }
        }
        catch (Exception ex)
        {
            EvravelDebug.LogError("Seek Anim failure");
            EvravelDebug.Exception(ex);
        }
    }

    internal void ChangeAnimateAtTime()
    {
        // Needs a motion clip under the playhead (alradyHasMotion tells whether one exists); the
        // motion picked in the animations window replaces that clip's motion and the timeline
        // recomputes what to draw.
        CharacterMotion foundMotionClip = getMotionAtThisTime();
        CharacterAnimationsWindow.singleton.RenewAnimate(Role, (newMotion) => { foundMotionClip.motion = newMotion; Role.ReferenceTimeline.ComputeNeedToDrawItem(); }, foundMotionClip.motion);
        EvravelDebug.LogError("重新设置动画");
    }

    internal bool alradyHasMotion()
    {
        return getMotionAtThisTime() != null;
    }

    CharacterMotion getMotionAtThisTime()
    {
        float time = Player.Time.time;
        return GetMotionClipAt(time);
    }

    CharacterMotion GetMotionClipAt(float time)
    {
        // Clips are sorted by descending start so the most recently started clip wins: clips
        // starting at 1 and 3 that both contain time 4 yield the one starting at 3. A winner that
        // is not a CharacterMotion yields null.
        List<CharacterClipRange> targetClips = GetList().FindAll(c => c.PointIn(time));
        if (targetClips.Count > 1)
        {
            targetClips.Sort(sortClipsByTime);
        }
        return targetClips.FirstOrDefault() as CharacterMotion;
    }

    int sortClipsByTime(CharacterClipRange x, CharacterClipRange y)
    {
        // Reversed comparison, giving descending order by start.
        return y.start.CompareTo(x.start);
    }

    internal AnimationClipInfo GetAnimation(string animName)
    {
        if (tryFindAnimationState(animName, out AnimationStateInfo state))
        {
            return state?.destinationState;
        }
        else
        {
            EvravelDebug.LogError("NOT ANIM FOUND:" + animName);
            return null;
        }
    }

    /// <summary>
    /// The callback runs only after the motion question is settled: a coroutine polls every frame
    /// until dialogFinished sets canCallback.
    /// </summary>
    internal void CheckAnimateForNavi(CharacterMotivate nav, Action callback)
    {
        var start = nav.start;
        var end = nav.end;
        bool canCallback = false;
        Func<bool> locker = () => !canCallback;
        Action dialogFinished = () => { canCallback = true; };
        // Started before the check, so whichever branch finishes, the callback still waits at
        // least until the coroutine sees the flag.
        CoroutineProcessor.Begin(callbackWhenReady(locker, callback), "");
        // When an existing motion crosses the path's span, nothing is asked and the wait ends at
        // once.
        if (GetList().Where(motion => motion.Cross(nav)).ToList().Count == 0)
        {
            //没有动画覆盖
            if (PeldaRel.AM3D.program.Setting.Role_AddMotionWhileCreatePath_DialogIgnore)
            {
                CreateMotionForMotivateIfAllow(nav, dialogFinished);
            }
            else
            {
                GlobalCanvas.MessageBox_YesNoToggle("检测到创建移动路径，但是没有设置对应动画\n是否创建对应时间段的动画？", "下次不再提示", false, "创建路径", (order, toggleval) =>
                {
                    PeldaRelEditor.Editor.Setting.Role_AddMotionWhileCreatePath_DialogIgnore = toggleval;
                    PeldaRelEditor.Editor.Setting.Role_AddMotionWhileCreatePath = order;
                    CreateMotionForMotivateIfAllow(nav, dialogFinished);
                });
            }
        }
        else
        {
            dialogFinished.Invoke();
        }
    }

    private void CreateMotionForMotivateIfAllow(CharacterMotivate nav, Action finished)
    {
        // When allowed, the window's chosen animation becomes a clip spanning the path from start
        // to end, and finished is handed to the window; otherwise the wait ends immediately.
        if (PeldaRelEditor.Editor.Setting.Role_AddMotionWhileCreatePath)
        {
            CharacterAnimationsWindow.singleton.RenewAnimate(Role, finished, (animName) =>
            {
                float start = nav.start;
                float end = nav.end;
                tryAddAnimByAnimName(animName, start, end);
            });
        }
        else
        {
            finished.Invoke();
        }
    }

    private void tryAddAnimByAnimName(string animName, float start, float end)
    {
        if (!tryFindAnimationState(animName, out AnimationStateInfo state))
        {
            EvravelDebug.LogError($"Find not anim for {animName} with {this.name} , can not create animation");
            return;
        }
        AddAnimationClip(state, start, end);
    }

    void AddAnimationClip(AnimationStateInfo state, float start, float end)
    {
        // Overlapping clips are allowed; at seek time the later-starting one wins. The data is
        // marked dirty and the animation timeline view refreshed after each add.
        EvravelDebug.LogWarning($"add {state.stateName} , {start}-{end}");
        CharacterMotion motion = new CharacterMotion(state);
        motion.start = start;
        motion.end = end;
        GetList().Add(motion);
        SetDirty();
        Role.ReferenceTimeline.animTimeline.UpdateVirtualView();
    }

    /// <summary>
    /// Waits one frame at a time while locker returns true, then invokes callback exactly once.
    /// </summary>
    static System.Collections.IEnumerator callbackWhenReady(Func<bool> locker, Action callback)
    {
        while (locker.Invoke())
        {
            yield return new WaitForEndOfFrame();
        }
        callback();
    }
    #endregion

    internal void DoString(string trigger)
    {
        // Passes the trigger name straight to the updater.
        AnimUpdater.UpdateState(trigger);
    }

    internal void PlayState(string stateName)
    {
        AnimUpdater.PlayStateName(stateName);
    }
}

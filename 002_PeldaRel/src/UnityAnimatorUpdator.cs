/*
 * Drives a character's Animator from the timeline. The animator is frozen at construction, so the
 * pose changes only through these methods. Smooth crossfades to a motion's state, while Flash and
 * Idle play a state at a normalized time worked out from timeline seconds. setNewState caches the
 * state last looked up through the CharacterMotionBehaviour, so a repeated state name skips the
 * lookup and the trigger resets.
 */
using Evravel.Data.Character;
using System;
using UnityEngine;

public class CharacterAnimateScripts : MonoBehaviour
{

}

public class UnityAnimatorUpdator
{
    private CharacterMotionBehaviour behaviour;
    private Animator anim;
    private AnimationStateInfo updatedStateInfo;
    private string updatedState = string.Empty;
    private int lastSwFrame;
    private AnimationStateInfo defaultMotionInfo;
    public UnityAnimatorUpdator(Animator anim, CharacterMotionBehaviour com)
    {
        this.behaviour = com;
        this.anim = anim;
        anim.applyRootMotion = false;
        // With speed 0 the animator does not advance by itself.
        anim.speed = 0;
    }

    public void GetReadyPlaying()
    {
        
    }

    public void FinishedPlaying()
    {
    }

    public void Smooth(CharacterMotion motion, float t)
    {
        anim.speed = 1;
        var loop = motion.loopAnimate;
        // ready is true only when the state name differs from the last call's, so the crossfade is
        // issued once per change and not on every call.
        var ready = setNewState(motion.motion, out var has);
        var seek = t - motion.start;
        if(ready)
        {
            if(has)
            {
                float progress = 0;
                if(seek < 0)
                {
                    seek = 0;
                }
                if (loop)
                {
                    // Example: seek 5 s on a 2 s state gives 5 / 2 = 2.5, and % 1 gives 0.5,
                    // halfway through the third loop. A non-looping motion clamps 2.5 to 1 and
                    // holds the last frame.
                    progress = seek / updatedStateInfo.destinationState.length % 1;
                }
                else
                {
                    progress = Mathf.Clamp01(seek / updatedStateInfo.destinationState.length);
                }
                // Layer -1 lets the Animator find the layer holding the state. The transition
                // length of 0.25 is normalized to the state, and progress is where the state
                // starts.
                anim.CrossFade(updatedStateInfo.stateName, 0.25f, -1, progress);
                EvravelDebug.Tips($"闪动到{updatedStateInfo.stateName} - {progress}", "#193");
            }
            else
            {
                EvravelDebug.TipsError("错误：更新动画，但是无动画信息");
            }
        }

    }

    public void Flash(CharacterMotion motion, float t)
    {
        // The return value is ignored, so the pose is re-applied on every call. For an unchanged
        // state the previous lookup is reused, and has tells whether it found the state.
        setNewState(motion.motion, out var has);
        // Speed 0 makes Flash a scrub: the state is posed at the computed time and stays there.
        anim.speed = 0;
        var loop = motion.loopAnimate;
        var seek = t - motion.start;
        if (has)
        {
            float progress = 0;
            if (seek < 0)
            {
                seek = 0;
            }
            if (loop)
            {
                progress = seek / updatedStateInfo.destinationState.length % 1;
            }
            else
            {
                progress = Mathf.Clamp01(seek / updatedStateInfo.destinationState.length);
            }
            var stateName = updatedStateInfo.stateName;
            anim.Play(stateName, -1, progress);
        }
    }

    public void Idle(bool isPlaying, float time)
    {
        var defaultMotion = behaviour.GetDefaultMotion();
        // The default motion's info is looked up again only when the behaviour's default name
        // differs from the cached one.
        if (defaultMotionInfo == null || !defaultMotionInfo.isNameEquals(defaultMotion))
        {
            behaviour.tryFindAnimationState(defaultMotion, out defaultMotionInfo);
        }
        bool hasAnimation, ready;
        // This also makes the default the cached state, so a later Smooth or Flash with another
        // motion counts as a change.
        ready = setNewState(defaultMotion, out hasAnimation);
        if (isPlaying)
        {
            anim.speed = 1;
            if (ready && hasAnimation)
            {
                // While playing, only the call that switched to the default crossfades; later
                // calls let the state run at speed 1.
                anim.CrossFade(updatedStateInfo.stateName, 0.1f);
            }
        }
        else
        {
            anim.speed = 0;
            if (defaultMotionInfo != null)
            {
                if (hasAnimation)
                {
                    var length = defaultMotionInfo.destinationState.length;
                    float progress = 0;
                    // Example: paused at 7 s on a 3 s idle state gives 7 / 3 % 1 ≈ 0.33.
                    progress = time / updatedStateInfo.destinationState.length % 1;
                    anim.Play(updatedStateInfo.stateName, -1, progress);
                }
            }
        }
    }

    private bool setNewState(string stateName, out bool hasAnimationInfo)
    {
        // When the name is unchanged, this reports whether the cached info exists, so the caller
        // can still pose with it.
        hasAnimationInfo = updatedStateInfo != null;
        if (string.Equals(updatedState, stateName))
        {
            return false;
        }
        lastSwFrame = Time.frameCount;
        // A changed name always records the new name, even when the lookup fails, so the next call
        // with it takes the unchanged branch.
        hasAnimationInfo = behaviour.tryFindAnimationState(stateName, out updatedStateInfo);
        if (!string.IsNullOrEmpty(updatedState))
        {
            // Pending triggers named after the old and the new state are cleared, since
            // PlayStateName sets triggers by state name.
            anim.ResetTrigger(updatedState);
        }
        updatedState = stateName;
        anim.ResetTrigger(updatedState);
        return true;
    }

    public Animator GetAnimator()
    {
        return anim;
    }

    internal void UpdateState(string trigger)
    {
        anim?.SetTrigger(trigger);
    }

    internal void PlayStateName(string stateName)
    {
        // The animator runs at speed 1, and the controller's transition on that trigger picks the
        // state.
        anim.speed = 1;
        anim.SetTrigger(stateName);
    }
}

/*
 * Drives blinking and mouth movement on an Animator as time is sought. SetSpeakMotions and
 * SetBlinkMotions store the trigger parameters and the matching clips and their lengths.
 * SetSpeakMotions also checks whether the controller has the "_hide_speaking" bool. Seek fires a
 * random blink trigger once in each whole second divisible by three. When that bool is missing and
 * the player is playing, Seek also plays queued mouth shapes one after another. BeginSpeak fills
 * that queue from a duration, SendDialogContent calls it from dialog timing, and StopSpeak clears
 * the queue or resets the bool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Obsolete("使用SpeakingBehaviour替代")]
public class CharacterMotionController : MonoBehaviour
{
    /// <summary>
    /// Animator bool that, when present in the controller, replaces the trigger queue: speaking is
    /// then just switched on and off.
    /// </summary>
    const string speakModelName = "_hide_speaking";

    /// <summary>
    /// 讲话时, 根据文本设置嘴部变形动画
    /// </summary>
    public bool SyncDialogContent { get; internal set; } = true;

    [SerializeField]
    Animator anim;
    /// <summary>
    /// Indexes into SpeakClips, SpeakMotions and speakDurations, popped in reverse order of
    /// pushing.
    /// </summary>
    Stack<int> spokeMouthShape = new Stack<int>();
    /// <summary>
    /// Whole second at which the last blink fired, or -1 once time has moved past a blink second.
    /// </summary>
    int lastInt = -1;
    float[] blinkDurations;
    float[] speakDurations;
    bool canUseSpeakModule;
    /// <summary>
    /// Time until which the current mouth clip is still playing; 0 lets the next seek pop at once.
    /// </summary>
    float spokeLimit;

    public bool CanBlink => BlinkMotions != null && BlinkMotions.Length != 0;

    public Animator Anim
    {
        get
        {
            if (!anim)
            {
                anim = GetComponent<Animator>();
            }
            return anim;
        }
    }
    
    public AnimatorControllerParameter[] SpeakMotions { get; private set; }
    public AnimatorControllerParameter[] BlinkMotions { get; private set; }
    public AnimationClip[] SpeakClips { get; private set; }
    public AnimationClip[] BlinkClips { get; private set; }

    internal void SetSpeakMotions(AnimatorControllerParameter[] speaks)
    {
        SpeakMotions = speaks;
        // Clips are picked by a case-insensitive "speak" in their name. SpokeAnimate uses one
        // index for this array and for SpeakMotions, so the two must list matching entries in the
        // same order.
        SpeakClips = Anim.runtimeAnimatorController.animationClips.Where(clip => clip.name.ToLower().Contains("speak")).ToArray();
        speakDurations = SpeakClips.ToList().ConvertAll(clip => clip.length).ToArray();
        canUseSpeakModule = Anim.parameters.Where(param => string.Equals(param.name, speakModelName)).Count() > 0;
    }

    internal void SetBlinkMotions(AnimatorControllerParameter[] blinks)
    {
        BlinkMotions = blinks;
        AnimationClip[] clips = Anim.runtimeAnimatorController.animationClips.Where(clip => clip.name.ToLower().Contains("blink")).ToArray();
        BlinkClips = clips;
        blinkDurations = clips.ToList().ConvertAll(clip => clip.length).ToArray();

    }

    internal void StopSpeak()
    {
        if (canUseSpeakModule)
        {
            Anim.SetBool(speakModelName, false);
        }
        else
        {
            spokeMouthShape.Clear();
            spokeLimit = 0;
        }
    }
    /// <summary>
    /// 每隔3秒则眨眼
    /// </summary>
    internal void Seek(float time)
    {
        if (CanBlink)
        {
            TestBlink13(time);
        }
        if (canUseSpeakModule)
        {
            return;
        }
        if (Player.isPlaying)
        {
            SpokeAnimate(time);
        }
    }

    #region 说话控制

    internal void BeginSpeak(float duration)
    {
        if (canUseSpeakModule)
        {
            Anim.SetBool(speakModelName, true);
        }
        else
        {
            if (SpeakClips == null || SpeakClips.Length == 0)
            {
                return;
            }
            StopSpeak();
            // Five mouth shapes per second of speech: 2.4 s gives 12. Anything under 0.2 s
            // truncates to 0 and is raised to 1 below.
            int count = (int)(duration * 5);
            int max = SpeakClips.Length;
            if (max == 0)
            {
                return;
            }
            if (count < 1)
            {
                count = 1;
            }
            System.Random gen = new System.Random();
            for (int i = 0; i < count; i++)
            {
                // Next() is never negative, so the remainder always falls in 0..max-1.
                int index = gen.Next() % max;
                spokeMouthShape.Push(index);
            }
        }
    }

    private void SpokeAnimate(float time)
    {
        if (spokeMouthShape.Count == 0)
        {
            return;
        }
        // A 0.3 s clip popped at t=1.0 sets the limit to 1.3, so the next shape is popped on the
        // first seek after 1.3.
        if (spokeLimit < time)
        {
            int index = spokeMouthShape.Pop();
            float speakTime = speakDurations[index];
            var speakMotion = SpeakMotions[index].name;
            spokeLimit = time + speakTime;
            Anim.SetTrigger(speakMotion);
        }
    }

    private void TestBlink13(float time)
    {
        // Time 6.7 gives 6, which is divisible by 3, so one blink fires and lastInt becomes 6.
        // Later seeks in [6,7) return early. At 7, lastInt goes back to -1, so second 9 can blink
        // again.
        int ns = (int)time;
        if (ns % 3 == 0)
        {
            if (lastInt == ns)
            {
                return;
            }
            int pose = new System.Random().Next() % BlinkMotions.Length;
            Anim.SetTrigger(BlinkMotions[pose].name);
            lastInt = ns;
        }
        else
        {
            lastInt = -1;
        }
    }

    internal void SendDialogContent(CharacterDialogContent content)
    {
        if (!SyncDialogContent)
        {
            return;
        }
        if (content == null)
        {
            StopSpeak();
            return;
        }
        // Only an empty queue is refilled, so repeated calls during one dialog do not restart its
        // mouth shapes.
        if (spokeMouthShape.Count == 0)
        {
            BeginSpeak(content.end - content.start);
        }
    }

    #endregion
}

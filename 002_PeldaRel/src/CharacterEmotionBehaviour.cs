/*
 * Drives a character's facial animator from timeline clips: emotion clips set named float
 * parameters, and blink clips fire a trigger. Seek is called with the player time; SeekEmotion and
 * SeekBlink act differently when the player is running than when it is paused. While running,
 * UpdateMotion only sets target values, and each Seek moves the current values a fixed fraction
 * toward them. While paused, the values are written at once. TryInitialize attaches the component
 * only to animators that expose the angry, blink and happy parameters. AddAutoBlink and
 * AddEmotionOrder create clips on the timeline.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using PeldaRel;
using PeldaRel.ExAssets;
using PeldaRel.ExAssets.ContentData;

using UnityEngine;
using static PeldaRelEditor;
using CalraRio;

[AddComponentMenu("__hide__/角色表情组件")]
public class CharacterEmotionBehaviour : CharacterBehaviourComponent<CharacterBlink>
{


    public const string FeatureKeyword = "blink";

    public const string k_angry = "_hide_angry";
    public const string k_blink = "_hide_blink";
    public const string k_happy = "_hide_happiness";

    /// <summary>
    /// Name of the emotion last applied; SeekEmotion compares against it while paused to skip
    /// reapplying an unchanged emotion.
    /// </summary>
    string updatedMotion = "";
    /// <summary>
    /// Earliest time at which another blink may trigger while playing; -1 means no blink has fired
    /// yet.
    /// </summary>
    float lastBlinkTime = -1;

    /// <summary>
    /// Target value for each animator float parameter, set by UpdateMotionUpdated and
    /// UpdateMotionDefault.
    /// </summary>
    Dictionary<string, float> lerpRK = new Dictionary<string, float>();
    /// <summary>
    /// Current value for each animator float parameter, eased toward lerpRK while playing and
    /// written directly while paused.
    /// </summary>
    Dictionary<string, float> lerpCK = new Dictionary<string, float>();
    /// <summary>
    /// Fraction of the remaining gap closed on each playing Seek. Example: current 0 and target 1
    /// give 0.175, then 0.319375.
    /// </summary>
    float lerpSpeed = 0.175f;

    [SerializeField]
    private Animator animator;
    EmotionDetail[] faceEmotions;

    int emotionsLevel = 0;
    public EmotionDetail[] FaceEmotions
    {
        get
        {
            return faceEmotions;
        }
    }

    public List<CharacterClipRange> emotions
    {
        get
        {
            // Fetched from the role's reference file on every access rather than cached.
            return Role.ReferenceFile.GetContents<CharacterEmotion>();
        }
    }




    public override void QuitPlay()
    {
        // Rebind resets the animator. Setting updatedMotion to null makes the next paused
        // SeekEmotion differ from any emotion name, so the re-seek reapplies the face.
        animator.Rebind();
        updatedMotion = null;
        Player.Seek(Player.Time.time);
    }

    public override void Seek(float time)
    {
        SeekEmotion(time);
        SeekBlink(time);
    }

    public override void Init(VisionCharacter data)
    {
        faceEmotions = data.Emotions.ToArray();
    }


    void SeekBlink(float time)
    {
        if (Player.isPlaying)
        {
            // Blink clips are ordered by start time (sortFlagsByStartTime) before lookup.
            Sort(sortFlagsByStartTime);
            // Still inside the window of the blink already fired, so the same clip does not
            // retrigger every frame.
            if (lastBlinkTime > time)
                return;


            CharacterClipRange contain = GetList().Find(b=>b.PointIn(time));
            if (contain != null)
            {
                // ResetTrigger clears any pending trigger first, so only one blink is queued.
                animator.ResetTrigger(k_blink);
                animator.SetTrigger(k_blink);
                // Blocks retriggering until 0.05s after the clip ends. Example: a clip ending at
                // 2.15 allows the next blink from 2.2.
                lastBlinkTime = contain.end + 0.05f;
            }

        }
        else
        {
            // Reset while paused so the next playback can trigger from any time.
            lastBlinkTime = -1;
        }
    }
    public override void ApplySourceFile(VisionFileCharacter file)
    {
        base.ApplySourceFile(file);
    }

    int emotionsRecorderLevel = -1;
    public override bool onFlushCall(VisionFileCharacter file, List<CharacterClipRange> lst)
    {
        return base.onFlushCall(file, lst);
    }


    void SeekEmotion(float time)
    {

        if (Player.isPlaying)
        {
            CharacterEmotion contain = emotions.Find(e => e.PointIn(time)) as CharacterEmotion;
            if (contain != null)
            {
                // While playing, this only sets targets; the easing below moves the animator
                // values toward them.
                UpdateMotion(contain.emotion);
            }
            else
            {
                UpdateMotion(string.Empty);
            }

            List<string> keyLst=lerpCK.Keys.ToArray().ToList();
            foreach(var key in keyLst)
            {
                // Keys that are in lerpCK but have no target keep their current value.
                if (lerpRK.ContainsKey(key))
                {
                    lerpCK[key]= Mathf.Lerp( lerpCK[key], lerpRK[key], lerpSpeed);
                }
            }

            foreach (var key in keyLst)
            {
                setAnimatorFloatKey( key, lerpCK[key]);
            }
        }
        else
        {
            CharacterEmotion contain = emotions.Find(e => e.PointIn(time)) as CharacterEmotion;
            string rep = "";
            if (contain != null)
            {
                rep = contain.emotion;
            }
            // While paused, values are written only when the emotion at this time differs from the
            // last one applied.
            if (updatedMotion != rep)
            {
                UpdateMotion(rep);
            }
        }




    }

    internal void SetDirtyEmotion()
    {
        emotionsLevel++;
    }

    void setAnimatorFloatKey(string key,float value)
    {
        if (!lerpCK.ContainsKey(key))
        {
            lerpCK.Add(key, value);
        }
        // Recording the value in lerpCK makes later easing start from what the animator actually
        // holds.
        lerpCK[key] = value;
        animator.SetFloat(key, value);
    }

    public void UpdateMotion(string emotion)
    {
        updatedMotion = emotion;
        // Null or empty means no emotion clip covers the time, so all known parameters head back
        // to zero.
        if (string.IsNullOrEmpty(emotion))
        {
            UpdateMotionDefault();
            return;
        }

        UpdateMotionUpdated();
    }



    private void UpdateMotionUpdated()
    {
        // First throws if no EmotionDetail has this name, so every clip emotion must exist in
        // faceEmotions.
        EmotionDetail faceEmotion = faceEmotions.First(fe => string.Equals(fe.name, updatedMotion));
        if (!Player.isPlaying)
        {
            foreach (var v in faceEmotion.values)
            {
                setAnimatorFloatKey(v.Name, v.value);
            }
        }
        else
        {
            foreach (var v in faceEmotion.values)
            {
                if (!lerpRK.ContainsKey(v.Name))
                {
                    // A new parameter starts at 0 in both tables, so it eases up from neutral.
                    lerpRK.Add(v.Name, 0);
                    if (!lerpCK.ContainsKey(v.Name))
                    {
                        lerpCK.Add(v.Name, 0);
                    }
                }
                lerpRK[v.Name] = v.value;

            }
        }
    }

    private void UpdateMotionDefault()
    {
        if (!Player.isPlaying)
        {
            foreach(var key in lerpCK.Keys.ToArray())
            {
                // Paused: every parameter seen so far is zeroed immediately.
                setAnimatorFloatKey(key, 0);
            }
            
        }
        else
        {
            foreach (var key in lerpRK.Keys.ToArray())
            {
                // Playing: targets drop to 0, and SeekEmotion eases the face back over later
                // seeks.
                lerpRK[key] = 0;

            }
        }



    }

    internal void AddAutoBlink()
    {
        // Existing blinks are taken from a clone so they can be consumed without changing the real
        // list.
        List<CharacterBlink> clonedBlinks = GetListClone( );
        clonedBlinks.Sort(sortFlagsByStartTime);
        float startPosition = 0;
        // Caps the loop at about one step per two seconds of capture length, plus two.
        int flags = Player.CaptureMaxLength / 2 + 2;
        int bc = 0;



        // Fixed 3-second window between automatic blinks.
        Func<float> intervals=() => 3;


        for (int i = 0; i < flags; i++)
        {
            float interval = intervals.Invoke();
            float from = startPosition;
            float to = startPosition + interval;
    


            // Existing blinks that start inside the current window count as that window's blink.
            var clonedList=clonedBlinks.FindAll(c => c.start>=from && c.start<=to);
            if(clonedList.Count>0)
            {
                // Resumes from the latest existing start. Example: a blink at 2.0 in window 0–3
                // makes the next window 2–5, so the added blink lands at 3.5.
                startPosition = Mathf.Max(clonedList.ConvertAll(c => c.start).ToArray());
                // Consumed blinks are removed so a later window cannot match them again.
                clonedBlinks.RemoveAll(clonedList.Contains);
            }
            else
            {
                // New 0.15s blink at the middle of the window. Example: window 0–3 gives a blink
                // at 1.5–1.65, and the next window 3–6 gives 4.5.
                float newStartPosition=from+interval*0.5f;
                if (newStartPosition > Player.CaptureMaxLength)
                {
                    break;
                }
                else
                {
                    bc++;
                    GetList().Add(new CharacterBlink() { start = newStartPosition, end = newStartPosition + 0.15f });
                    SetDirty();
                    startPosition = to;
                    if(startPosition>Player.CaptureMaxLength)
                    {
                        // Ends the loop once the next window starts past the capture length.
                        flags = -1;
                    }
                }
            }
        }
        EvravelDebug.TipsWarning(string.Format("success add {0} blink actions", bc));
    }

    private int sortFlagsByStartTime(CharacterClipRange x, CharacterClipRange y)
    {
        // Ascending by start time.
        return x.start.CompareTo(y.start);
    }

    public static CharacterEmotionBehaviour TryInitialize(CharacterBehaviour anim)
    {
        // Returns null when the role has no animator.
        var prams = anim.GetAnimator()?.parameters;
        if (prams == null)
        {
            return null;
        }
        var prames = prams.ToList().ConvertAll(p => p.name).ToList();
        // All three parameters must exist; otherwise no component is added.
        if(prames.Contains(k_angry)&&prames.Contains(k_blink)&&prames.Contains(k_happy))
        {
            var beha = EvravelHelper.RawComponent<CharacterEmotionBehaviour>(anim);
            beha.Init(anim);
            return beha;
        }
        return null;
    }
    public static CharacterEmotionBehaviour TryInitialize(Animator anim)
    {

        var prames= anim.parameters.ToList().ConvertAll(p => p.name).ToList();
        if (prames.Contains(k_angry) && prames.Contains(k_blink) && prames.Contains(k_happy))
        {
            // Unlike the CharacterBehaviour overload, this one does not call Init, so faceEmotions
            // stays unset until Init runs.
            var beha= EvravelHelper.RawComponent<CharacterEmotionBehaviour>(anim);
            return beha;
        }
        return null;
    }


    internal void AddEmotionOrder(string emo,float beginTime)
    {
        // An existing clip at beginTime only has its emotion replaced; its timing is kept.
        var obj = emotions.Find(e => e.PointIn(beginTime)) as CharacterEmotion;
        if (obj!=null)
        {
            obj.emotion = emo;
        }
        else
        {
            var newStart = beginTime;
            var newEnd = beginTime + 1;

            var list = emotions.FindAll(e => e.start > newStart);
            if (list.Count > 0)
            {
                var min = Mathf.Min(list.ConvertAll(e => e.start).ToArray());
                // A new clip lasts one second but ends 0.1s before the next clip. Example: begin 5
                // with a clip at 5.6 gives end 5.5.
                if (newEnd > min - 0.1f)
                {
                    newEnd = min - 0.1f;
                }

            }

            emotionsLevel++;
            emotions.Add(new CharacterEmotion() { start = newStart, end = newEnd, emotion = emo });
        }
    }


    protected override void onInitialized()
    {
        foreach (var allAnimator in GetComponentsInChildren<Animator>())
        {
            // Prefers the first child animator, in GetComponentsInChildren order, that has the
            // blink parameter.
            if(allAnimator.parameters.Select(p => p.name).Contains(k_blink))
            {
                animator = allAnimator;
                return;
            }
        }
        EvravelDebug.TipsWarning("角色特定的脸部内容控制器未找到.");
        // Falls back to this object's own Animator when no child matches.
        animator = GetComponent<Animator>();
    }
}

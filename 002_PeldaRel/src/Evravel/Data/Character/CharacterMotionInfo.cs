/*
 * Copies animation metadata out of Unity Motion and AnimationClip objects into plain classes with
 * settable properties. MotionInfo holds the values common to all motions, and AnimationClipInfo
 * adds the clip-only ones on top. AnimationStateInfo pairs a clip snapshot with three names that
 * can be used to look a state up. The MotionInfo and AnimationClipInfo parameterless constructors
 * set numbers to zero and flags to false.
 */
using UnityEngine;
namespace Evravel.Data.Character
{
    public class MotionInfo
    {
        public float averageDuration { get; set; }
        public float averageAngularSpeed { get; set; }
        public Vector3 averageSpeed { get; set; }
        public float apparentSpeed { get; set; }
        public bool isLooping { get; set; }
        public bool isHumanMotion { get; set; }
        public bool legacy { get; set; }

        public MotionInfo()
        {
            averageDuration = 0;
            averageAngularSpeed = 0;
            averageSpeed = new Vector3();
            apparentSpeed = 0;
            isLooping = false;
            isHumanMotion = false;
            legacy = false;
        }
        /// <summary>
        /// Chains to the parameterless constructor first, then copies each value from the given
        /// motion.
        /// </summary>
        public MotionInfo(Motion motion) : this()
        {
            averageDuration = motion.averageDuration;
            averageAngularSpeed = motion.averageAngularSpeed;
            averageSpeed = motion.averageSpeed;
            apparentSpeed = motion.apparentSpeed;
            isLooping = motion.isLooping;
            legacy = motion.legacy;
            isHumanMotion = motion.isHumanMotion;
        }
    }

    public class AnimationClipInfo : MotionInfo
    {
        public float length { get; set; }
        public bool hasRootCurves { get; set; }
        public bool hasMotionCurves { get; set; }
        public bool hasMotionFloatCurves { get; set; }
        public bool hasGenericRootTransform { get; set; }
        public bool empty { get; set; }
        /// <summary>
        /// Filled from AnimationClip.humanMotion, separate from isHumanMotion, which the base
        /// copies.
        /// </summary>
        public bool humanMotion { get; set; }
        public Bounds localBounds { get; set; }
        public WrapMode wrapMode { get; set; }
        public float frameRate { get; set; }

        public AnimationClipInfo() : base()
        {
            length = 0;
            hasRootCurves = false;
            hasMotionCurves = false;
            hasMotionFloatCurves = false;
            hasGenericRootTransform = false;
            empty = false;
            humanMotion = false;
            localBounds = new Bounds();
            wrapMode = WrapMode.Default;
            frameRate = 0;
        }
        /// <summary>
        /// base(motion) is valid because AnimationClip derives from Motion, so the shared values
        /// are copied there before the clip-only ones here. legacy is copied in both places from
        /// the same source.
        /// </summary>
        public AnimationClipInfo(AnimationClip motion) : base(motion)
        {
            hasMotionCurves = motion.hasMotionCurves;
            hasMotionFloatCurves = motion.hasMotionFloatCurves;
            hasGenericRootTransform = motion.hasGenericRootTransform;
            empty = motion.empty;
            humanMotion = motion.humanMotion;
            legacy = motion.legacy;
            localBounds = motion.localBounds;
            wrapMode = motion.wrapMode;
            frameRate = motion.frameRate;
            length = motion.length;
            hasRootCurves = motion.hasRootCurves;
        }
    }

    public class AnimationStateInfo
    {
        public AnimationClipInfo destinationState { get; set; }

        /// <summary>
        /// 状态机中的状态名 等同于 AnimationClip的名字
        /// </summary>
        public string stateName { get; set; }
        /// <summary>
        /// 状态机中相转状态的条件
        /// </summary>
        public string condition { get; set; }
        /// <summary>
        /// 相应的motion的名字
        /// </summary>
        public string motionName { get; set; }
        /// <summary>
        /// Leaves every property null.
        /// </summary>
        public AnimationStateInfo()
        {

        }
        /// <summary>
        /// True when the name equals any of the three names by ordinal, case-sensitive comparison.
        /// Null or empty input always gives false, even if a stored name is empty.
        /// </summary>
        public bool isNameEquals(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            return string.Equals(name, stateName) || string.Equals(name, condition) || string.Equals(name, motionName);
        }

        /// <summary>
        /// Uses the clip's name as the state name, the condition and the motion name, so
        /// isNameEquals matches the clip name through any of them.
        /// </summary>
        public AnimationStateInfo(AnimationClip clip)
        {
            this.destinationState = new AnimationClipInfo(clip);
            this.motionName = clip.name;
            this.stateName = clip.name;
            this.condition = clip.name;
        }
    }
}

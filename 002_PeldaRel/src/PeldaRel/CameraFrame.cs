/*
 * Holds one camera keyframe: a time, a pose, a transition flag read by the camera animation, and a
 * note. Its state code hashes only the time, so editing only the pose or flag leaves the code
 * unchanged.
 */
using UnityEngine;
using static PeldaRelEditor;

namespace PeldaRel
{
    using Timelines;

    public class CameraFrame : StateCodeObject
    {
        //至少需要记录位置和过渡方式，时间
        /// <summary>
        /// 过渡方式
        /// </summary>
        public CameraFlag Type;

        public CameraFlag type = CameraFlag.Undefine;

        public CameraFlag GenericFlag
        {
            get => type;
            set => type = value;
        }
        public float time;

        public string notice;

        public Vector3 position;
        public Quaternion rotation;
        public int GetStateCode()
        {
            return time.GetHashCode();
        }
    }
}

/*
 * Moves the camera trace root to the pose that a list of time-stamped camera frames gives for a
 * playback time. Seek passes three gates in order before it updates the pose: any true block
 * decision, neither playing nor syncing, and role path editing. After the update, when syncing,
 * Seek re-points the view controller at the trace root. ForceSeek skips every gate.
 * UpdateCameraPosition finds the nearest frames around the time, then either snaps to the earlier
 * one or passes both to sLerpAsTimeEnd for interpolation.
 */
using System.Collections.Generic;
using UnityEngine;
using static PeldaRelEditor;

namespace PeldaRel
{
    class CameraAnimate : IPlayableObject
    {
        public CameraModule module;

        /// <summary>
        /// If any decision in this list has a true value, Seek returns without touching the camera.
        /// </summary>
        private List<EditorDecision>
            m_BlockCameraTraceDecisions = new List<EditorDecision>();

        public CameraAnimate()
        {
            m_BlockCameraTraceDecisions.Clear();
        }

        public void Prepare() { }
        public void QuitPlay() { }

        public void Seek(float time)
        {
            if (somethingBlockCamera())
                return;

            if (!CanAnimateCamera())
                return;

            if (PeldaRelEditor.Editor.RolePathModule.Editing)
                return;

            UpdateCameraPosition(time);

            if (Editor.CameraModule.SyncCamera)
                Editor.ViewController.ReAsignTo(Editor.CameraModule.CameraTraceRoot);
        }

        public void ForceSeek(float time)
        {
            UpdateCameraPosition(time);
        }

        /// <summary>
        /// Animation needs either active playback or camera sync. With both off, Seek leaves the
        /// camera where the user put it.
        /// </summary>
        private bool CanAnimateCamera()
        {
            return Player.isPlaying || Editor.CameraModule.SyncCamera;
        }

        private bool somethingBlockCamera()
        {
            foreach (var decision in m_BlockCameraTraceDecisions)
            {
                if (decision.value)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 分析当前时间处于的镜头配置
        /// </summary>
        /// <param name="time"></param>
        private void UpdateCameraPosition(float time)
        {
            List<CameraFrame> more = Editor?.CameraModule?.flags;
            if (more == null)
                return;
            if (more.Count == 0)
                return;//场景没有任何信息，则使用自由移动的方案
            CameraFrame in_front = null;
            CameraFrame in_after = null;

            // in_front ends as the latest frame at or before time, and in_after as the earliest
            // frame strictly after it. On equal times, the later list entry wins for in_front and
            // the earlier one for in_after.
            for (int i = 0; i < more.Count; i++)
            {
                var flag = more[i];
                if (flag.time <= time)
                {
                    if (in_front == null)
                        in_front = flag;
                    else
                    if (in_front.time <= flag.time)
                        in_front = flag;
                }
                else
                {
                    if (in_after == null)
                        in_after = flag;
                    else
                    if (in_after.time > flag.time)
                        in_after = flag;
                }
            }

            // Example: with frames at 1 s and 3 s, time 5 leaves in_after null and snaps to the 1
            // s frame. If the 3 s frame is Flash, every time from 1 s up to just before 3 s holds
            // the 1 s pose, so a Flash frame cuts instead of blending.
            if (in_after == null || in_after.type == CameraFlag.Flash)//只有在后面直接进行瞬切  
            {
                //匹配到帧采用最近帧，当然有可能为空
                if (in_front != null)
                    ApplyPositionDetails(in_front.position, in_front.rotation);
                return;
            }
            else
            if (in_after != null)
            {
                sLerpAsTimeEnd(time, in_front, in_after);
            }
        }
        //优雅的过渡到下一帧
        private void sLerpAsTimeEnd(float time, CameraFrame start, CameraFrame end)
        {
            // start is null when time is before every frame, so the first frame's pose is applied
            // as it is.
            if (start == null || end.type == CameraFlag.Flash)
            {
                ApplyPositionDetails(end.position, end.rotation);
                return;
            }
            var duration = end.time - start.time;
            if (duration == 0)
                return;

            // Example: start at 1 s, end at 3 s and time 2 give t = 0.5 and the midpoint pose. The
            // clamp keeps t within 0..1.
            var t = Mathf.Clamp01((time - start.time) / duration);
            var pos = Vector3.Lerp(start.position, end.position, t);
            var rot = Quaternion.Lerp(start.rotation, end.rotation, t);

            ApplyPositionDetails(pos, rot);//然后使用这个对象做一个插值运算
        }

        private void ApplyPositionDetails(Vector3 position, Quaternion rotation)
        {
            var target = Editor.CameraModule.CameraTraceRoot;
            target.position = position;
            target.rotation = rotation;
        }
    }
}

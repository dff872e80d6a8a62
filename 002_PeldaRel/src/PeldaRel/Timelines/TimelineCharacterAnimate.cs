/*
 * Maps a character's motion records to timeline clips named after each record's motion, and opens
 * the character animation window to change or add a motion. Changing a motion first looks up the
 * record whose range contains a given time. Adding a motion places it just after the preferred add
 * time. Both paths pass a callback to the animation window, which writes the chosen motion onto
 * the record or adds it through the animation controller.
 */
using System.Collections.Generic;
using UnityEngine;
using PeldaRel.EditorUI;

namespace PeldaRel.Timelines
{

    /// <summary>
    /// 角色的动画管理 
    /// </summary>
    public class TimelineCharacterAnimate : TimelineCharacterSubmodule<CharacterMotion>
    {
        public TimelineCharacterAnimate(CharacterBehaviour role) : base(role)
        {

        } 

        protected override TimelineClip<CharacterMotion> CreateFrom(CharacterMotion item)
        {
            // The generic helper builds the clip from the record, and only the display name is set
            // here, from the motion string.
            RoleAnimTimelineClip clip = CreateFrom<RoleAnimTimelineClip>(item);
            clip.ClipName = item.motion;
            return clip;
        }
         

        public override TimelineClipUI GetPrefab()
        {
            return GetRoleSubmodulePrefab<TimelineCharacterSubmoduleClipUI_Motion>();
        }

        public override List<TimelineClip> ComputeNeedToDrawItem()
        {
            var clips = base.ComputeNeedToDrawItem();
            return clips;
        }
         
        /// <summary>
        /// A negative time means the current playhead time. If a record contains that time, picking
        /// a motion writes it onto the record, seeks 0.01 s past the time and refreshes the row.
        /// With no record, a new start is marked at the playhead and the window opens with no
        /// callback.
        /// </summary>
        internal void ChangeOrCreateMotion(float prefferTime = -1f)
        {
            List<CharacterClipRange> datas = Role.ReferenceFile.GetContents<CharacterMotion>();
            if (prefferTime < 0) prefferTime = Player.Time.time;
            CharacterMotion motion = datas.Find(t => t.PointIn(prefferTime)) as CharacterMotion;
            if (motion != null)
            {
                CharacterAnimationsWindow.singleton.RenewAnimate(Role,
                   (string newMotion) =>
                  {
                      motion.motion = newMotion;
                      Player.Seek(prefferTime + 0.01f);
                      TryUpdateViewVirtual();
                  }, Role.AnimCtrl.GetDefaultMotion());
            }
            else
            {
                Role.AnimCtrl.MarkNewStart(Player.Time.time);
                CharacterAnimationsWindow.singleton.RenewAnimate(Role, null, "");
            }
        }

        public override void AddButtonClick()
        {
            // The new motion starts 0.05 s after the preferred add time, so 2.00 becomes 2.05.
            float begin = preferAddItemTime + 0.05f;
            CharacterAnimationsWindow.singleton.RenewAnimate(Role,
                (string newMotion) =>
                {
                    Role.AnimCtrl.AddMotion(newMotion, begin);
                }, Role.AnimCtrl.GetDefaultMotion());
        }


        /// <summary>
        /// 使用CharacterAnimControler进行控制的各个动画, 并不直接显示播放的动画名称字符串, 而是制作了专门的时间片段
        /// </summary>
        public class RoleAnimTimelineClip : SubmoduleDataClip
        {
            public override void OnAfterEdit()
            {
                // Writes the clip's edited start and end back into the motion record.
                CharacterMotivateHelper.UpdateNewTime(value, StartTime, EndTime);
            }

            public override void ReloadData()
            {
                ClipName = value.motion;
            }
        }
    }
}

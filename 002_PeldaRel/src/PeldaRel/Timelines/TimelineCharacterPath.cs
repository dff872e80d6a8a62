/*
 * Connects a character's movement-path records to the timeline and to the path editor. An edit
 * request resolves a time and either opens the editor on the path containing it or starts a new
 * path keyed at the character's current position and rotation. When a new path is finished,
 * FinishCreatePath fits it between the neighbouring paths, asking whether to compress, cut or
 * cancel if it overflows. It then sorts the path's keys and, after 0.35 s, has the character check
 * its animation for the path before the row refreshes.
 */
using HinxCor.Win32;
using UnityEngine;
using PeldaRel.EditorUI;
using static PeldaRelEditor;

namespace PeldaRel.Timelines
{
    public class TimelineCharacterPath : TimelineCharacterSubmodule<CharacterMotivate>
    {
        public TimelineCharacterPath(CharacterBehaviour role) : base(role)
        {
        }

        protected override TimelineClip<CharacterMotivate> CreateFrom(CharacterMotivate item)
        {
            return CreateFrom<RolePathTimelineClip>(item);
        }


        internal void ActiveEdit()
        {
            float T0 = Player.Time.time;
            TouchPathEditorOn(T0);
        }


        public override void AddButtonClick()
        {
            // Editing starts 0.02 s after the preferred add time.
            float begin = preferAddItemTime + 0.02f;
            TouchPathEditorOn(begin);
        }

        public void TouchToEditRotateAction(RolePathTimelineClip tl_clip)
        {
            var val = tl_clip.value;

            // Rotation editing opens only for a clip that has a record.
            if (val == null) return;
            // 仅支持 以Motivate为目标
            PeldaRelEditor.Editor.RoleRotateModule.MakeChagneRotate(Role, val);
        }

        public void TouchToEditPathAt(float time)
        {

            TouchPathEditorOn(time);
        }

        private void TouchPathEditorOn(float preferTime)
        {
            // The first path whose range contains preferTime is edited. With no such path, the
            // playhead moves to preferTime and a new path is created.
            var clip = Role.ReferenceFile.GetContents<CharacterMotivate>().
                            Find(p => p.PointIn(preferTime));
            if (clip != null)
            {
                PeldaRel.PathEditor.GenericPathEditorModule.EditPath(Role, clip as CharacterMotivate,
                            onFinished
                );
            }
            else
            {
                Player.Seek(preferTime);
                OpenPathEditor();
            }
        }

        public void RefreshPathDataToTimeline()
        {
            TryUpdateViewVirtual();
        }


        private void onFinished(CharacterMotivate obj)
        {
            EvravelDebug.Log("路径编辑完成", "#0f0");
            RefreshPathDataToTimeline();
        }
        void OpenPathEditor()
        {
            //新建路径编辑 
            var newPath = new CharacterMotivate();
            // The new path gets one key at the playhead time with the character's current position
            // and rotation. It is added to the character's list before the editor opens.
            newPath.version++;
            newPath.Keys.Add(new RoleNaviPathKey { time = Player.Time.time, position = this.Role.transform.position, rotation = this.Role.transform.rotation });
            Role.TransCtrl.GetList().Add(newPath);
            PeldaRel.PathEditor.GenericPathEditorModule.EditPath(Role, newPath, finishCreatePath);
        }
         
        public override TimelineClipUI GetPrefab()
        {
            return GetRoleSubmodulePrefab<TimelineCharacterSubmoduleClipUI_Path>();
        }
         
        private void finishCreatePath(CharacterMotivate obj)
        {
            FinishCreatePath(obj, Role);
            RefreshPathDataToTimeline();
        }

        internal static void FinishCreatePath(CharacterMotivate obj, CharacterBehaviour ctrl)
        {
            // A path with one key or none is removed, and nothing else happens.
            if (obj.Keys.Count <= 1) { ctrl.TransCtrl.GetList().Remove(obj); return; }

            // 0. 获取编辑器 内动作 在时间线上的位置 
            float begin = obj.start, end = obj.end;

            // 1. 查询时间线上 此行动作的可插入范围  极限最大范围 0 - Player.CaptureMaxLength 
            var motions = ctrl.TransCtrl.GetListClone();
            motions.Remove(obj);
            // The free range starts as 0 to the capture length. It narrows to the latest end at or
            // before begin and the earliest start at or after begin, so neighbours ending at 2 and
            // starting at 6 give a range of 2 to 6.
            float minRange = 0, maxRange = Player.CaptureMaxLength;
            foreach (var mt in motions)
            {
                if (mt.end > minRange && mt.end <= begin)
                {
                    minRange = mt.end;
                }
                if (mt.start < maxRange && mt.start >= begin)
                {
                    maxRange = mt.start;
                }
            }
            // A path from 5 to 8 in a range of 2 to 6 clamps to 5 to 6, so its end shrinks and the
            // prompt below appears.
            begin = Mathf.Clamp(begin, minRange, maxRange);
            end = Mathf.Clamp(end, minRange, maxRange);


            // Only a shortened end is handled here, and a path that fits goes straight to being
            // applied.
            if (end < obj.end)
            {
                // If less than 0.05 s remains, the path is removed and the insert is cancelled.
                if (Mathf.Abs(end - begin) < 0.05f)
                {
                    ctrl.TransCtrl.GetList().Remove(obj); MessageBox.ShowTopMost("没有足够的空间插入内容, 已经取消插入");
                    return;
                }

                var rs = MessageBox.ShowTopMost($"此处最大容纳最大为{maxRange - minRange}," +
                $"此行动{obj.end - obj.start}超出范围," +
                $"选择 '是(OK)'压缩, '否(NO)'裁切舍弃超出片段," +
                $"'取消(CANCEL)'则取消此次插入操作", "错误", DefaultButtons.YesNoCancel);

                // Yes rescales the path into begin to end, No cuts it to that range, and any other
                // answer removes it.
                switch (rs)
                {
                    case DialogResult.YES:
                        {
                            CharacterMotivateHelper.UpdateNewTime(obj, begin, end);
                        }
                        break;
                    case DialogResult.NO:
                        {
                            CharacterMotivateHelper.CutTo(obj, begin, end);
                        }
                        break;
                    default:
                        {
                            ctrl.TransCtrl.GetList().Remove(obj);
                            MessageBox.ShowTopMost("插入已经取消");
                        }
                        break;
                }
            }


            // 3. 必然合法, 将新路线应用到角色
            if (ctrl.TransCtrl.GetList().Contains(obj))
            {
                if (obj != null && obj.Keys.Count > 0)
                {
                    obj.version++;
                    obj.Keys.Sort(new sortRoleKeyByTime());
                    CoroutineProcessor.Begin(() =>
                        {
                            ctrl.CheckAnimateForNavi(obj, () =>
                            {
                                // The completion callback refreshes the row through this
                                // character's path timeline.
                                ctrl.ReferenceTimeline.pathTimeline.onFinished(null);
                            });
                        }, 0.35f);
                }
            }
        }

        public class RolePathTimelineClip : SubmoduleDataClip
        {
            public override void OnAfterEdit()
            {
                CharacterMotivateHelper.UpdateNewTime(value, StartTime, EndTime);
            }
            public RolePathTimelineClip()
            {
                EvravelDebug.TipsWarning("创建了新的线路");
            }
        }
    }
}

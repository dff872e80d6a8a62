/*
 * A camera-key clip that never starts before zero and, after each edit, writes its start time back
 * into its key, so the key list follows clip moves.
 */
using PeldaRel.Timelines;

namespace PeldaRel
{
    public class TimelineClipCamera : TimelineClip<CameraFrame>//摄像机的时间线, 用于管理摄像机位置
    {
        public int index;
        public override float StartTime
        {
            get => base.StartTime;
            set
            {
                if (value < 0) value = 0;
                base.StartTime = value;
            }
        }

        protected override void onSetNewValue()
        {
        }
        public override void OnAfterEdit()
        {
            value.time = StartTime;
        }
        public override void ReloadData()
        {

        }
    }
}

/*
 * Shared base for drag operations. Update turns the cursor ray, the R key and the mouse wheel into
 * the editor's destination, rotation and scale. OnClick writes these to the target, confirms it
 * and disables the editor. The helpers forward to DragMoveEditor, which holds all the shared
 * state, and subclasses add only right-click handling.
 */
using UnityEngine;
namespace PeldaRel.EditorScene
{
    public abstract class DragMoveEditorOperate : IDragMoveEditorOperate
    {
        protected ITransformTarget target;
        protected virtual string cursorGraphicTips { get; } = "placetipsave";

        protected DragMoveEditor Editor;
      
        protected DragMoveEditorOperate(DragMoveEditor editor)
        {
            this.Editor = editor;
        }

        /// <summary>
        /// 拖拽放置速度
        /// </summary>
        public float LerpSpeed = 0.9f;
        /// <summary>
        /// 滚轮缩放速度
        /// </summary>
        public float ZoomSpeed = 1.2f;
        /// <summary>
        /// 鼠标左键单击 - 设置物体到最终位置
        /// </summary>
        public virtual void OnClick()
        {
            // Rotation is written as Y only, so any X or Z tilt is dropped on commit.
            Editor.Target.SetPosition(Editor.DestinatePosition);
            Editor.Target.SetEulerAngles(new Vector3(0, Editor.RotationY, 0));
            Editor.Target.SetLocalScale(Editor.TargetScale);
            Editor.Target.Comfirm();
            Editor.Disable(cursorGraphicTips);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public virtual void Update()
        {
            HitTestReComputeDestination();
            RotateKeyRotate();
            var mouseWheel = GetMouseWheel();
            // Holding Ctrl suppresses wheel scaling; each wheel unit adds ZoomSpeed (1.2) to
            // ScaleTims, which ComputeScale spends in 0.5 steps.
            if (mouseWheel != 0 && !UserInputUtility.Ctrl)
            {
                Editor.ScaleTims += mouseWheel * ZoomSpeed;
            }
            
            var targetScale = ComputeScale();
            // Each axis is held within 0.05..100, and the clamped value is stored back so later
            // steps start from it.
            targetScale.x = Mathf.Clamp(targetScale.x, 0.05f, 100f);
            targetScale.y = Mathf.Clamp(targetScale.y, 0.05f, 100f);
            targetScale.z = Mathf.Clamp(targetScale.z, 0.05f, 100f);
            Editor.TargetScale = targetScale;
        }

        protected void HitTestReComputeDestination()
        {
            Editor.HitTestReComputeDestination();
        }

        protected void RotateKeyRotate()
        {
             Editor.RotateKeyRotate();
        }

        protected float GetMouseWheel()
        {
            return UserInputUtility.GetMouseWheel();
        }

        protected Vector3 ComputeScale()
        {
            return Editor.ComputeScale();
        }

        /// <summary>
        /// 鼠标右键处理
        /// </summary>
        public abstract void OnRightClick();
    }
}

/*
 * Moves the editor's selected 3D object after a long press. Each frame UpdateModule re-reads the
 * selection, turns the module off when nothing is selected, and watches for a press on the
 * selected object. Holding that press still for HoleGraphicTimer seconds switches Mode to
 * DragMove; canvas layers go to CanvasLayerUtil.Replace instead. While the button is held,
 * runSpecEditor picks the operation for Mode: its Update recomputes destinatePosition, rotationY
 * and scale, and RunLerp eases the object toward them. On the release frame the operation's
 * OnClick commits the result.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityGUIFramework.Core;
using PeldaRel.Module.Core;
using PeldaRel.UI;
namespace PeldaRel.EditorScene
{
    /// <summary>
    /// 拖拽并放置3D物体
    /// </summary>
    public class DragMoveEditor : EditorModule
    {
        /// <summary>
        /// 拖放顺应速度
        /// </summary>
        public float LerpSpeed = 0.9f;
        /// <summary>
        /// 鼠标滚动速度
        /// </summary>
        public float ZoomSpeed = 1.2f;
        /// <summary>
        /// Scroll amount spent per scale step in ComputeScale; scaleTims must pass ±0.5 before the
        /// scale changes.
        /// </summary>
        float actionClampStep = 0.5f;

        /// <summary>
        /// Seconds the press must be held on the target before the long press fires; also the run
        /// time of the circle timer graphic.
        /// </summary>
        public const float HoleGraphicTimer = 0.35f;
        /// <summary>
        /// 选中对象组件
        /// </summary>
        Transform[] ignores;
        /// <summary>
        /// 拖拽开始的 鼠标位置 - 用于判定鼠标按下时候的偏移
        /// </summary>
        Vector2 holdPosi;
        /// <summary>
        /// 选中对象的扩展轴对齐边界框/转换后的包围盒信息
        /// </summary>
        Bounds Bound;
        /// <summary>
        /// Set when a valid press on the target starts; cleared by release, by moving more than 2
        /// pixels, or when the timer finds the button up.
        /// </summary>
        bool isBeginDragPos;
        /// <summary>
        /// 上一次选中的对象
        /// </summary>
        SceneObjectMono lastHitTestComponent;
        ThreeDEditor parent;
        /// <summary>
        /// Multiplied with LerpSpeed: 0.45 * 0.9 = 0.405, the fraction of the remaining gap that
        /// RunLerp closes per call.
        /// </summary>
        const float lerpSpeed = 0.45f;
        /// <summary>
        /// Factor per step: one step down divides the scale by 1.125, one step up multiplies it.
        /// </summary>
        private const float scaleZoomStep  = 1.125f;

        private Vector3 scale = Vector3.one;

        float rotationY = 0;
        float scroll;
        float scaleTims;
        /// <summary>
        /// Where RunLerp and OnClick move the target; changed only when a raycast hits, otherwise
        /// it keeps its last value.
        /// </summary>
        Vector3 destinatePosition;
        Vector3 offset;

        public bool hasTarget
        {
            get
            {
                // The cast to object makes this a plain reference test, bypassing any == overload
                // on the component type.
                return (object)lastHitTestComponent != null;
            }
        }

        public ITransformTarget Target
        {
            get
            {
                return lastHitTestComponent;
            }
        }

        public Vector3 DestinatePosition
        {
            get
            {
                return destinatePosition;
            }
        }

        public float RotationY
        {
            get
            {
                return rotationY;
            }
        }

        /// <summary>
        /// Writes go straight into the scale that ComputeScale steps, so the clamped value stored
        /// by the operation is the base for the next step.
        /// </summary>
        public Vector3 TargetScale{ set { scale = value;} get { return scale;} }

        /// <summary>
        /// 选中编辑器的比例
        /// </summary>
        public float ScaleTims { get { return scaleTims; } internal set { scaleTims = value; } }

        /// <summary>
        /// 拖拽并放置对象
        /// </summary>
        /// <param name="threeDEditor"></param>
        public DragMoveEditor(ThreeDEditor threeDEditor)
        {
            ModuleName = "3D对象拖拽移动";
            parent = threeDEditor;
            // Both operations keep a reference back to this editor and read its destination,
            // rotation and scale from it.
            dragMove = new DragMoveTarget(this);
            dragDeploy = new DragMoveDeploy(this);
        }

        /// <summary>
        /// 对拖拽操作空间的引用
        /// </summary>
        IDragMoveEditorOperate dragMove;
        IDragMoveEditorOperate dragDeploy;
   
        DragMoveHandle m_Mode;
        /// <summary>
        /// 当前进行的操作
        /// </summary>
        public DragMoveHandle Mode
        {
            get
            {
                return m_Mode;
            }
            set
            {
                // Ignoring equal values keeps the warning log to real mode changes.
                if (m_Mode == value) return;
                m_Mode = value;
                EvravelDebug.LogWarning($"set new mode = {value}");
            }
        }

        public override void UpdateModule()
        {
            // Re-syncing with the active selection every frame keeps lastHitTestComponent and the
            // raycast ignore list in step with selection changes made elsewhere.
            MarkItemDown();
            if (!hasTarget)
            {
                SetModuleActive(false);
                EvravelDebug.LogWarning("拖动助手关闭了, 因为没有指定的目标");
                return;
            }
            // The operation runs while the button is held and once more on the release frame, so
            // the release commits it; on later frames Mode is reset to None.
            testLongPressItem();
            if (UserInputUtility.Get(0) || UserInputUtility.GetUp(0))
            {
                //根据当前状态,执行对应指令
                runSpecEditor();

            }
            else
            {
                Mode = DragMoveHandle.None;
            }
        }

        /// <summary>
        /// Runs the pending disable callback, turns the module off and forgets the target; detips
        /// names the cursor tip to hide, which lets DragMoveDeploy hide its own tip.
        /// </summary>
        internal virtual void Disable(string detips = "placetipsave")
        {
            BeforeDisableCalled();
            SetModuleActive(false);
            lastHitTestComponent = null;
            GlobalCanvas.CursorGraphic.SetDeActive(detips);
            
        }

        public Transform rotationHelper;
        public bool IsDragMoving
        {
            get
            {
                return isBeginDragPos;
            }
        }


        /// <summary>
        /// 允许旋转
        /// </summary>
        internal void RotateKeyRotate()
        {
            if (UserInputUtility.GetDown(KeyCode.R))
            {
                // Each R press adds a quarter turn and wraps, e.g. 270 + 90 = 360 becomes 0.
                rotationY += 90;
                rotationY %= 360;
            }
        }

        internal void HitTestReComputeDestination()
        {
            // Only recomputes while the pointer is over the 3D view; otherwise the destination
            // stays where it was.
            if (VisionMaskGraphic3D.pointerStay)
            {
                var viewportRay = PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay;
                SceneInteractModule interactable = PeldaRelEditor.Editor.Interactable;
                RaycastHit hit;
                // Scene objects are tried first, skipping the target's own colliders so it cannot
                // land on itself.
                if (PeldaRelEditor.Editor.CameraModule.RunHitTestByCursorScience(out hit, ignores))
                {
                    destinatePosition = hit.point;
                    destinatePosition += offset;
                    return;
                }

                /* 地表射线检测 */
                if (interactable.HitTestGround(viewportRay, out hit, 20f))
                {
                    destinatePosition = hit.point;
                    destinatePosition += offset;
                }

            }
        }

        protected override void onDeactived()
        {
            BeforeDisableCalled();
            GlobalCanvas.CursorGraphic.SetDeActive("placetipsave");
        }

        private void runSpecEditor()
        {
            IDragMoveEditorOperate operation = null;

            // None and unknown modes leave operation null, so nothing moves and no click is
            // handled.
            switch (Mode)
            {
                case DragMoveHandle.Place:
                    operation = dragDeploy;
                    break;
                case DragMoveHandle.DragMove:
                    operation = dragMove;

                    break;
                case DragMoveHandle.None:
                    break;
                default:
                    operation = null;
                    break;

            }

            if (operation != null)
            {
                // Update sets this frame's destination, rotation and scale before RunLerp eases
                // toward them.
                operation.Update();
                RunLerp();
                if (UserInputUtility.GetUp(0))
                {
                    operation.OnClick();
                }
                else if (UserInputUtility.Click)
                {
                    operation.OnClick();
                }
                else if (UserInputUtility.RightClick)
                {
                    operation.OnRightClick();
                }
            }
        }

        /// <summary>
        /// 按下判定鼠标长按
        /// </summary>
        void testLongPressItem()
        {
            // A long press starts only on the press frame over the 3D view, and only when the hit
            // object is the current target.
            if (UserInputUtility.GetDown(0) && VisionMaskGraphic3D.pointerStay)
            {

                if (lastHitTestComponent.Locked) return;

                var hittt = PeldaRelEditor.Editor.Interactable.GetHitTransformTarget();
                if (hittt == null || hittt != Target)
                {
                    EvravelDebug.LogWarning($"检测到非重复按住此对象,取消操作");
                    return;
                }
                holdPosi = Input.mousePosition;
                isBeginDragPos = true;
                // Starting from the object's current Y angle keeps RunLerp from turning it toward
                // a stale rotationY.
                rotationY = Target.GetEulerAngles().y;
                EvravelDebug.LogError("此处需要再检测一下当前射线检测的对象是否为选中的对象. 否则无法触发拖拽指令");
                // When the timer ends the button must still be down and the flag still set,
                // otherwise the long press is dropped.
                CircleTimerGraphic.Instance.SetOn(HoleGraphicTimer, () =>
                {
                    if (!UserInputUtility.Get(0))
                    {
                        isBeginDragPos = false;
                    }
                    if (isBeginDragPos)
                    {
                        onLastObjectLongPress();
                    }
                });
            }

            // Cancelling applies only while no mode is active, so moving the mouse during a drag
            // does not stop it.
            if (Mode == DragMoveHandle.None)
            {
                if (UserInputUtility.GetUp(0))
                {
                    isBeginDragPos = false;
                    CircleTimerGraphic.Instance.gameObject.SetActive(false);
                }
                if (isBeginDragPos)
                {
                    var dis = (Vector2)Input.mousePosition - holdPosi;
                    // More than 2 pixels from holdPosi cancels: a move of (2, 1) is about 2.24 and
                    // cancels, (1, 1) is about 1.41 and does not.
                    if (dis.magnitude > 2)
                    {
                        EvravelDebug.LogError("鼠标发生了移动");
                        isBeginDragPos = false;
                        CircleTimerGraphic.Instance.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// 计算缩放
        /// </summary>
        /// <returns></returns>
        internal  Vector3 ComputeScale()
        {
            // With scaleTims 1.2, two passes leave 0.2 and divide the scale by 1.125 twice (about
            // 0.79 of the start); the remainder waits for later scrolls.
            while (scaleTims > actionClampStep)
            {
                scaleTims -= actionClampStep;
                scale /= scaleZoomStep;
            }

            // Negative totals grow the scale the same way, e.g. -0.6 leaves -0.1 and multiplies by
            // 1.125 once.
            while (scaleTims < -actionClampStep)
            {
                scaleTims += actionClampStep;
                scale *= scaleZoomStep;
            }

            return scale;
        }

        private void RunLerp()
        {
            if (!hasTarget) return;

            var speed = lerpSpeed * LerpSpeed;
            // Each call closes 40.5% of the remaining distance, so the object approaches the
            // destination over several frames.
            lastHitTestComponent.SetPosition(Vector3.Lerp(lastHitTestComponent.GetPosition(), destinatePosition, speed));
            // Only yaw is targeted; X and Z rotation are eased toward zero.
            var quat = Quaternion.Lerp(Quaternion.Euler(lastHitTestComponent.GetEulerAngles()), Quaternion.Euler(new Vector3(0, rotationY, 0)), speed);
            lastHitTestComponent.SetEulerAngles(quat.eulerAngles);
        }


        IVisionRaycastObject[] hittestTargets;
        private void BeforeDisableCalled()
        {
            try
            {
                // Cleared after a successful run so a later disable does not repeat it; exceptions
                // go to Program.HandleException instead of escaping.
                onDisableCallback?.Invoke();
                onDisableCallback = null;
            }
            catch (Exception b)
            {
                Program.HandleException(b);
            }
        }

        Action onDisableCallback = null;

        private void onLastObjectLongPress()
        {
            EvravelDebug.Log("长按对象结束, 激活重新放置功能.");
            // Canvas layers are not dragged in 3D; their source goes to CanvasLayerUtil.Replace
            // and Mode stays unchanged.
            if (lastHitTestComponent is CanvasLayerBehaviour)
            {
                CanvasLayerUtil.Replace((lastHitTestComponent as CanvasLayerBehaviour).Source);
            }
            else
            {
                Mode = DragMoveHandle.DragMove;
            }


        }

        bool MarkItemDown()
        {
            var selection = PeldaRelEditor.Editor.Selection;
            var target = selection.activeGameObject;
            setLasthitojbect(target);
            return lastHitTestComponent;
        }


        void setLasthitojbect(SceneObjectMono target)
        {
            lastHitTestComponent = target;
            ignores = new Transform[0];
            // With no target the ignore list stays empty.
            GameObject targetGo = target?.gameObject;
            if (targetGo)
            {

                // Colliders on inactive children are not included, since GetComponentsInChildren
                // skips them by default.
                Collider[] colliders = targetGo.transform.GetComponentsInChildren<Collider>();
                ignores = colliders.Select(c => c.transform).ToArray();
            }
        }

        /// <summary> 重新计算包围盒 </summary>
        void ReComputeBounds()
        {
            Bound = lastHitTestComponent.ReComputeBounds();
        }
    }
}

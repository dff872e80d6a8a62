/*
 * Camera view tools for the scene view. Each tool is started when its readiness check passes and
 * updated with the camera transform until it reports finished. The base class starts on a fresh
 * press of its mouse button inside the view, when no other interaction is busy. It latches the Alt
 * key at that moment and finishes when the button is released. Rotate and Translate switch
 * behaviour on that latched Alt flag. Scroll applies the wheel zoom inside its readiness check,
 * which returns false in every case.
 */
using UnityEngine;

namespace PeldaRel {

    public abstract class ViewTool_Base : IViewTool
    {
        /// <summary>
        /// 0 is the left button and 1 is the right; subclasses set it in their constructors.
        /// </summary>
        protected int mouseButton = 0;
        protected bool isAlt = false;
        public abstract void Begin(Transform vctmb);
        public abstract void End(Transform vctmb);


        public abstract void Update(Transform vctmb);

        /// <summary>
        /// The tool ends as soon as its mouse button is no longer held.
        /// </summary>
        public bool isFinished()
        {
            return !ViewController.Input.Get(mouseButton);
        }

        public virtual bool isReadyStart()
        {
            if (canRunViewTool())
            {
                // Alt is read once here, so pressing or releasing it mid-drag does not switch
                // mode.
                isAlt = ViewController.Input.Alt; // 判断是到底一旦开始是否有ALT键按下.
                return true;
            }

            return false;
        }
        /// <summary>
        /// Each guard rejects a start: pointer outside the view target, no press of this button
        /// this frame, a track-back drag, a navigation point that is hit or being dragged, or
        /// canvas deployment in progress.
        /// </summary>
        bool canRunViewTool()
        { // Game View
            if (!ViewController.pointerInRightTarget)
            {
                return false;
            }
            if (!PointerDownInViewGraphic())
            {
                return false;
            }

            if (ViewController.DragViewTrackBack)
            {
                return false;
            }
            if (w2sRoleNavPointAgent.AnyItemHited)
            {
                return false;
            }
            if (w2sRoleNavPointAgent.isDragingHandling)
            {
                return false;
            }
            if (Editor.CanvasModule.isDeployWorking())
            {
                return false;
            }
            
            return true;
        }

        private bool PointerDownInViewGraphic()
        {
            return ViewController.Input.GetDown(mouseButton) && (ViewController.pointerInRightTarget || VisionMaskGraphic3D.pointerDownIN);
        }
    }


    public class ViewTool_Rotate : ViewTool_Base {

        Vector2 pointerDownPosition;
        Vector3 originCenter;
        bool lockAngleZ = true;
        private TransformSnapshot snapshot;
        float rotationSpeed = 0.15f;

        public ViewTool_Rotate () { mouseButton = 1; }
		
		Vector2 downposition;

        Vector3 viewCenter;

        float rotateAroundSpeed = 235;
		
		/// <summary>
		/// Captures the orbit centre, the press position and a snapshot of the camera transform.
		/// Update measures everything relative to these.
		/// </summary>
		public override void Begin (Transform vctmb) {
            viewCenter = ViewController.CalculateViewCenter(out _);
            pointerDownPosition = ViewController.Input.MousePositionv2;
            this.snapshot = new TransformSnapshot(vctmb.transform);
			downposition = ViewController.Input.MousePositionv2;
        }
		
        public override void Update (Transform vctmb) {
			Vector2 mousePositionOffset = ViewController.Input.MousePositionv2 - downposition;
			// 根据视线来获取视线焦点.
			if (isAlt)
			{ // 以目前的视角与原视角为基准. 进行反向模拟, 得出原视角的中心点, 然后旋转该中心点.
				
				// Orbit uses per-frame mouse axis deltas. Pitch turns about the camera's right
				// axis, and yaw about world up at twice that rate, both scaled by deltaTime.
				vctmb.transform.RotateAround(viewCenter, vctmb.right, -Input.GetAxis("Mouse Y") * rotateAroundSpeed * Time.deltaTime);
				vctmb.transform.RotateAround(viewCenter, Vector3.up, Input.GetAxis("Mouse X") * rotateAroundSpeed * 2 * Time.deltaTime);

				// 角Z不可接受变化.
				var angs = vctmb.eulerAngles;
				// Zeroing roll after the two rotations keeps the horizon level. The target
				// transform is then synced to the new pose.
				angs.z = 0;
				vctmb.transform.eulerAngles = angs;
				ViewController.TargetTransform.position = vctmb.position;
				ViewController.TargetTransform.rotation = vctmb.rotation;
			}
			else
			{
				// Absolute from the snapshot, so the rotation does not accumulate drift.
				// Horizontal offset adds yaw and vertical offset subtracts pitch at 0.15 degrees
				// per pixel. Example: 100 px right adds 15 degrees of yaw.
				Vector3 newEulerAngles = snapshot.eulerAngles + (Vector3.up * mousePositionOffset.x - Vector3.right * mousePositionOffset.y) * rotationSpeed;
				if (lockAngleZ)
				{
					newEulerAngles.z = 0;
				}
				vctmb.eulerAngles = newEulerAngles;
			}

        }

        public override void End (Transform vctmb)
		{
			isAlt = false;
        }
    }

    /// <summary>
    /// 本人也不知道用来干啥的.
    /// </summary> 
    public class ViewTool_RunSelector : IViewTool {
        public void Begin(Transform vctmb)
        {
            
            EvravelDebug.NotImplementedException();
        }

        public void End(Transform vctmb)
        {
            EvravelDebug.NotImplementedException();
        }

        public bool isFinished()
        {
            EvravelDebug.NotImplementedException();
            return false;
        }

        public bool isReadyStart()
        {
            return false;
        }

        public void Update(Transform vctmb)
        {
            EvravelDebug.NotImplementedException();
        }
    }

    public class ViewTool_Scroll : IViewTool
    {
        /// <summary>
        /// Fixed at construction; readiness checks move this transform, not any transform passed to
        /// the interface methods.
        /// </summary>
        Transform vctmb;
        Plane ground;
        float senceUpdateTime;
        /// <summary>
        /// 1 when no provider is set, so the fixed scroll speed is used unchanged.
        /// </summary>
        private float extend_speed
        {
            get
            {
                if (custom_speedProvider != null) return custom_speedProvider.Speed;
                return 1;
            }
        }
        internal PeldaRel.Module.EditorSceneAxisSpeedProvider custom_speedProvider;

        static float direct_scroll_speed = 20f;
        float scrollSpeed = 0.5f;
        float lastUpdateSence = 1;
        /// <summary>
        /// 1.25: the cached focus distance is only replaced within a second if it changes by more
        /// than 25%.
        /// </summary>
        float senceGrewThreathold = 1f + 1f / 4;

        public ViewTool_Scroll(Transform target)
        {
            this.vctmb = target;
            ground = new Plane(Vector3.up, Vector3.zero);
        }
        public void Begin(Transform vctmb)
        {
            EvravelDebug.NotImplementedException();
        }

        public void End(Transform vctmb)
        {
            EvravelDebug.NotImplementedException();
        }

        public bool isFinished()
        {
            EvravelDebug.NotImplementedException();
            return false;
        }

        public bool isReadyStart()
        {
            // Wheel zoom is skipped while a drag or canvas deploy is busy, unless Ctrl is held.
            if (isDragBusy() && !UserInputUtility.Ctrl)
            {
                return false;
            }
            if (ViewController.pointerInRightTarget)
            {
                var wheelDelta = ViewController.Input.GetMouseWheel();
                if (wheelDelta != 0)
                {
                    float speed = extend_speed* direct_scroll_speed;
                    // With no provider or an automatic one, speed comes from the focus distance
                    // clamped to 1..500 instead of the fixed 20 times the provider speed.
                    if (null == custom_speedProvider || custom_speedProvider.isAuto)// 至少自适应应是显示的
                    {
                        var r = new Ray(vctmb.position, vctmb.forward);
                        speed = Mathf.Clamp(ComputeSence(r), 1, 500);
                    }
                    // Moves along the camera's forward axis by wheel × 0.5 × speed. Example: focus
                    // 40 and wheel 0.1 move 2 units.
                    var direct = (wheelDelta * vctmb.transform.forward);
                    var velocity = direct * scrollSpeed * speed;
                    vctmb.transform.position += velocity ;
                }
            }
            return false;
        }

        /// <summary>
        /// Busy means the scene root's drag-move editor or the canvas deployer is running.
        /// </summary>
        private bool isDragBusy()
        {
            if (Editor.SceneRoot.isDragMoveEditorWorking())
            {
                return true;
            }
            if (Editor.CanvasModule.isRunningCanvasDeployer)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The focus distance comes from the first static object hit, else from the ground plane at
        /// y=0, else from the camera's absolute height. Example of the cache: with last 10, a new
        /// 12 within the same second is ignored, while 13 replaces it.
        /// </summary>
        float ComputeSence(Ray ray)
        {
            float computedSence = 1;
            if (VisionRaycastHelper.HittestStaticObjects(ray, out var hit))
            {
                computedSence = hit.distance;
            }
            else
            {
                if (ground.Raycast(ray, out var dist))
                {
                    computedSence = dist;
                }
                else
                {
                    computedSence = Mathf.Abs(vctmb.position.y); // 不应该有的.这应为使用的是射线, 天仰望外
                }
            }

            if ((Time.time > senceUpdateTime) ||
                (computedSence > senceGrewThreathold * lastUpdateSence) ||
                (computedSence < lastUpdateSence / senceGrewThreathold))
            {
                lastUpdateSence = computedSence;
                senceUpdateTime = Time.time + 1;
            }
            // 获取部的焦点.
            var ramp = Editor.Selection.activeGameObject;
            // A selected object closer than the cached distance overrides it. Because this writes
            // the cache, the next comparison starts from that distance.
            if (ramp)
            { // 如果当选中的对象相对比较近, 则需要使用当像的.
                float distanceForMonoR = Vector3.Distance(vctmb.position, ramp.transform.position);
                if (System.Math.Abs(lastUpdateSence) > System.Math.Abs(distanceForMonoR))
                {
                    lastUpdateSence = distanceForMonoR;
                }
            }
            return lastUpdateSence;
        }

        public void Update(Transform vctmb)
        {
        }
    }

    public class ViewTool_Translate : ViewTool_Base {
        delegate void UpdateView(Transform target);
        IRTE Editor;
        Transform vctmb;

        Vector2 pointerDownPosition;
        private Vector3 transUp;
        private Vector3 transRight;
        private Vector3 originPosition;


        private float extend_speed
        {
            get
            {
                if (custom_speedProvider != null) return custom_speedProvider.Speed;
                return 1;
            }
        }
        internal PeldaRel.Module.EditorSceneAxisSpeedProvider custom_speedProvider;


        float scrollSpeed = 0.001f;
        static Vector2 preferAxis = Vector2.one;
        public float dragSpeed = 0.002f;
        float startDistance;

        /// <summary>
        /// The Alt-drag zooms and a plain drag pans; which one runs is fixed by the Alt state
        /// latched at start.
        /// </summary>
        public ViewTool_Translate () {
            mouseButton = 0;
            altUpdate = DragZoom;
            normalUpdate = DragTranslate;
        }
		
		/// <summary>
		/// Height, press position, camera axes and start position are frozen so panning is measured
		/// from the press, not accumulated.
		/// </summary>
		public override void Begin (Transform vctmb) {
            startDistance = Mathf.Abs(vctmb.position.y);
            pointerDownPosition = ViewController.Input.MousePositionv2;
            transUp = vctmb.transform.up;
            transRight = vctmb.transform.right;
            this.originPosition = vctmb.transform.position;
        }


        UpdateView normalUpdate;

        UpdateView altUpdate;
		

		public override void Update (Transform vctmb) {
            if (isAlt)
            {
                altUpdate(vctmb);
            }
            else
            {
                normalUpdate(vctmb);
            }
        }
        /// <summary>
        /// Moves opposite to the mouse so the scene follows the cursor, scaled by 0.002 × height
        /// clamped to 0.25..500. Example: at height 10, a 100 px drag right moves the camera 2
        /// units along its left.
        /// </summary>
        void DragTranslate(Transform vctmb) {
            Vector2 tm = ViewController.Input.MousePositionv2 - pointerDownPosition;
            Vector3 direction = (transUp * -tm.y) - (transRight * tm.x);
            float _speed = dragSpeed * Mathf.Clamp(startDistance, 0.25f, 500);// 放大比较快, 确保视野相对不变.
            direction *= _speed;

            vctmb.transform.position = originPosition + direction * extend_speed;
        }

        /// <summary>
        /// Uses per-frame mouse speed: rightward or downward motion moves forward. The step is
        /// proportional to the view-centre distance, so zoom rate feels alike near and far.
        /// </summary>
        void DragZoom(Transform vctmb)
        {
            Vector2 mouseSpeed = ViewController.Input.MouseSpeed;
            ViewController.CalculateViewCenter(out float centerDistance);
            var directVelocity = (mouseSpeed.x * preferAxis.x - mouseSpeed.y * preferAxis.y) * vctmb.transform.forward * scrollSpeed * centerDistance;
            vctmb.transform.position += directVelocity * extend_speed;
        }

        public override void End(Transform vctmb)
        {
            isAlt = false;
        }
    }

   
}

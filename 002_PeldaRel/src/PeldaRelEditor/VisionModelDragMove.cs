/*
 * Moves, turns and scales an existing scene object with the mouse through ITransformTarget. One
 * static instance, made on demand on the deployer's object, is switched on by EnableReplace. While
 * it is active, Update recomputes the goal pose from the cursor, R and the wheel, eases the target
 * toward it and commits it on left-button release. Disable runs a one-shot finished callback,
 * hides the object and clears the target. Bound and the instance are static and shared with
 * VisionModelDeployer.
 */
using UnityEngine;
using PeldaRel;
using static PeldaRelEditor;
using PeldaRel.UI;
namespace PeldaRel
{
    [System.Obsolete("using editor module instead. ",true)]
    public class VisionModelDragMove: MonoBehaviour
    {
        protected static VisionModelDragMove _instance;
        protected static Plane horizon = new Plane(Vector3.up, Vector3.zero);

        private float actionClampStep = 0.5f;
        
        /// <summary>
        /// Multiplies the fixed 0.45 lerp factor; at the default 0.9, each frame closes 0.405 of
        /// the remaining gap.
        /// </summary>
        public float LerpSpeed = 0.9f;

        [HideInInspector]
        protected float rotationY = 0;
        [HideInInspector]
        protected float scroll = 0;
        /// <summary>
        /// Wheel input not yet turned into scale steps; positive values shrink the target, negative
        /// values grow it.
        /// </summary>
        [HideInInspector]
        protected float scaleTims = 0;
        [HideInInspector]
        protected Vector3 scale = Vector3.one;
        [HideInInspector]
        protected bool rightClickDestroy = true;
        [System.Obsolete("不要直接使用, 请使用接口功能, using 'target' instead",true)]
        [HideInInspector]
        protected GameObject referenceObject;
        [HideInInspector]
        protected Vector3 destinatePosition;
        [HideInInspector]
        protected Vector3 offset;

        private const float lerpSpeed = 0.45f;
        protected IVisionRaycastObject[] hittestTargets;
        protected ITransformTarget target;
        

        public float ZoomSpeed = 1.2f;
        private const float scaleZoomStep=1.125f;
       
        public static Bounds Bound { get; protected set; }

        private System.Action onDisableCallback;

        /// <summary>
        /// Attaches a component to the VisionModelDeployer found in the scene when none exists yet,
        /// so a deployer must be present.
        /// </summary>
        private static VisionModelDragMove instance
        {
            get
            {
                if (!_instance)
                {
                    createDragMoveHandleInstance();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Tests _instance first, so asking Working never creates an instance.
        /// </summary>
        internal static bool Working => _instance && instance.gameObject.activeInHierarchy;
        protected bool hasTarget => target != null;
        protected virtual void Update()
        {
            HitTestReComputeDestination();
            RotateKeyRotate();
            scroll = UserInputUtility.GetMouseWheel();
            if (scroll != 0 && !UserInputUtility.Ctrl)
            {
                scaleTims += scroll * ZoomSpeed;
            }
            scale = ComputeScale();
            scale.x = Mathf.Clamp(scale.x, 0.05f, 100f);
            scale.y = Mathf.Clamp(scale.y, 0.05f, 100f);
            scale.z = Mathf.Clamp(scale.z, 0.05f, 100f);
            RunLerp();
            if (UserInputUtility.GetUp(0))
            {
                OnClickAction();
            }
        }

        protected virtual void OnClickAction()
        {
            target.SetPosition(destinatePosition);
            target.SetEulerAngles(new Vector3(0, rotationY, 0));
            target.SetLocalScale(scale);
            target.Comfirm();
            Disable("placetipsave");
        }

        protected virtual void OnRightClickAction()
        {
            OnClickAction();
        }
        protected void RunLerp()
        {
            if (!hasTarget)
                return;
            // The factor is applied per frame with no time scaling, so easing speed follows the
            // frame rate. The rotation goal keeps only the Y turn.
            var lerpValue = lerpSpeed * LerpSpeed;
            target.SetPosition(Vector3.Lerp(target.GetPosition(), destinatePosition, lerpValue));
            var rotation = Quaternion.Lerp(Quaternion.Euler(target.GetEulerAngles()), Quaternion.Euler(new Vector3(0, rotationY, 0)), lerpValue);
            target.SetEulerAngles(rotation.eulerAngles);
            target.SetLocalScale(Vector3.Lerp(target.GetScale(), scale, lerpValue));
        }
        protected Vector3 ComputeScale()
        {

            // Each 0.5 of accumulated wheel is one step of 1.125. A wheel value of 1 times
            // ZoomSpeed 1.2 gives 1.2, which runs two steps (1.2 → 0.7 → 0.2), dividing scale by
            // 1.125² ≈ 1.27 and keeping 0.2 for later.
            while (scaleTims > actionClampStep)
            {
                scaleTims -= actionClampStep;
                scale = scale / scaleZoomStep;
            }
            while (scaleTims < -actionClampStep)
            {
                scaleTims += actionClampStep;
                scale = scale * scaleZoomStep;
            }
            return scale;
        }
        protected void HitTestReComputeDestination()
        {
            // Tracks the cursor only while it is over the 3D view. When neither the 10-unit cursor
            // hit test nor the ground plane is hit, the previous destination stays.
            if (VisionMaskGraphic3D.pointerStay)
            {
                var ray = PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay;
                if (PeldaRelEditor.Editor.CameraModule.RunHitTestByCursor(out RaycastHit hitInfo, 10f))
                {
                    destinatePosition = hitInfo.point + offset;
                }
                else
                {
                    if (horizon.Raycast(ray, out float denter))
                    {
                        destinatePosition = ray.GetPoint(denter) + offset;
                    }
                }
            }
        }
        protected void RotateKeyRotate()
        {
            if (UserInputUtility.GetDown(KeyCode.R))
            {
                // Turns in quarter steps and wraps, so 270 becomes 0.
                rotationY += 90;
                rotationY %= 360;
            }
        }


        private static void createDragMoveHandleInstance()
        {

            _instance = GameObject.FindObjectOfType<VisionModelDeployer>().gameObject.AddComponent<VisionModelDragMove>();
        }

        internal static void SignFinishedCallback(System.Action callback)
        {
            instance.onDisableCallback = callback;
        }

        /// <summary>
        /// Starts from the target's current pose, so nothing jumps on the first frame. target is
        /// set before ReComputeBounds, which reads instance.target.
        /// </summary>
        internal static void EnableReplace(ITransformTarget target)
        {
            instance.hittestTargets = VisionRaycastHelper.ComputeAllStaticColliders();
            instance.destinatePosition = target.GetPosition();
            instance.scale = target.GetScale();
            instance.scaleTims = 0;
            instance.rotationY = target.GetEulerAngles().y;
            instance.gameObject.SetActive(true);
            instance.target = target;
            ReComputeBounds();
            var center = Bound.center;
            instance.offset = new Vector3(0, 0.01f, 0);
            instance.rightClickDestroy = false;
            GlobalCanvas.CursorGraphic.SetActive("placetipsave");
        }

        protected virtual void BeforeDisableCalled()
        {
            try
            {
                // The callback is cleared only after it returns. If it throws, the message is
                // logged, the callback stays set, and Disable still goes on.
                onDisableCallback?.Invoke();
                onDisableCallback = null;
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }

        internal virtual void Disable(string detips= "placetipsave")
        {
            BeforeDisableCalled();

            this.gameObject.SetActive(false);
            this.target = null;
            GlobalCanvas.CursorGraphic.SetDeActive(detips);

        }

        /// <summary>
        /// Static and reads instance.target, so it must run after the target has been assigned.
        /// </summary>
        private static void ReComputeBounds()
        {
            Bound = instance.target.ReComputeBounds();
        }
    }
}

/*
 * Places a new object in the 3D scene with the mouse. Enable points the single registered deployer
 * at an IDeployTarget. Each frame then moves the target toward the cursor's hit point, turns it
 * with R and scales it with the wheel, until a left click confirms or a right click cancels.
 * Destination, rotation and scale come from the VisionModelDragMove logic, and at Start the
 * deployer also creates the hidden drag-move object that the base class's static helpers use.
 * Start must run before Enable, which works through the static instanceDeployer.
 */
using PeldaRel;
using PeldaRel.UI;
using UnityEngine;
using UnityEngine.Rendering;

namespace PeldaRel
{
    [System.Obsolete("using editor module instead. ", true)]
    public class VisionModelDeployer : VisionModelDragMove
    {
        public bool lockBoundsXZ = true;

        [UnityEngine.SerializeField]
        AnimationCurve scaleCurve = new AnimationCurve()
        {
            keys = new Keyframe[]{
                new Keyframe()
                {
                     time=-500,
                     value=0.05f
                },
                new Keyframe()
                {
                    time=0,value=1f
                },
                new Keyframe()
                {
                    time=500,
                    value=499
                }
            }
        };
        /// <summary>
        /// Set in Start and cleared in OnDestroy; Working and Enable both read it.
        /// </summary>
        private static VisionModelDeployer instanceDeployer;
        internal static UnityEngine.Vector3 weight;

        public static bool Working
        {
            get
            {
                return instanceDeployer &&
                    instanceDeployer.gameObject.activeInHierarchy;
            }
        }

        protected IDeployTarget deployTarget => target as IDeployTarget;


        /// <summary>
        /// Registers this object and hides it until Enable. The new sibling holds a plain
        /// VisionModelDragMove that becomes the shared _instance, so the base class never has to
        /// search the scene for one.
        /// </summary>
        private void Start()
        {
            instanceDeployer = this;
            gameObject.SetActive(false);
            var dragInstance = new GameObject();
            dragInstance.transform.SetParent(transform.parent);
            dragInstance.name = "[ VisionModelDragMove ]";
            dragInstance.gameObject.SetActive(false);
            _instance = dragInstance.AddComponent<VisionModelDragMove>();
        }
         
        private void OnDestroy()
        {
            instanceDeployer = null;
        }
        bool isScroll = false;

        /// <summary>
        /// Unlike the base, clicks are tested before easing, and no easing happens on a click
        /// frame. A left click ends in the base OnClickAction, which commits the goal pose and
        /// calls Disable.
        /// </summary>
        protected override void Update()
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
            if (UserInputUtility.Click)
            {
                OnClickAction();
            }
            else if (UserInputUtility.RightClick)
            {
                OnRightClickAction();
            }
            else
                RunLerp();
        }

        protected override void OnRightClickAction()
        {
            // Enable always sets rightClickDestroy, so a right click here cancels the target
            // before the deployer hides.
            if (rightClickDestroy)
            {
                deployTarget.Cancel();
            }
            Disable("placetip");
        }

        internal override void Disable(string detips = "placetip")
        {
            // The deployer shows only "placetip", also when a left click confirms through the base.
            base.Disable("placetip");
        }

        /// <summary>
        /// target must be set before ReComputeTransformData and ReComputeBounds read it. scaleTims
        /// is reset so wheel input left from an earlier placement does not carry over. The offset
        /// lifts every destination 0.01 above the hit point.
        /// </summary>
        internal static void Enable(IDeployTarget target)
        {
            instanceDeployer.hittestTargets = VisionRaycastHelper.ComputeAllStaticColliders();
            instanceDeployer.target = target;
            instanceDeployer.ReComputeTransformData();
            instanceDeployer.scaleTims = 0;
            instanceDeployer.gameObject.SetActive(true);
            instanceDeployer.ReComputeBounds();
            var center = Bound.center;
            instanceDeployer.offset = new Vector3(0, 0.01f, 0);
            instanceDeployer.rightClickDestroy = true;
            GlobalCanvas.CursorGraphic.SetActive("placetip");
        }

        private void ReComputeTransformData()
        {
            scale = target.GetScale();
            rotationY = target.GetEulerAngles().y;
        }

        private void ReComputeBounds()
        {
            Bound = target.ReComputeBounds();
        }

        /// <summary>
        /// Intersects the ray with the horizontal plane through the origin, and pulls a hit farther
        /// than maxDistance back along the ray. A hit at 35 with the default 20 gives the point 20
        /// along the ray and still returns true. The point is filled in even when the plane is
        /// missed, so only a true result means a ground hit.
        /// </summary>
        internal static bool HitTestGround(Ray ray, out RaycastHit info, float maxDistance = 20f)
        {
            var plane=new Plane(Vector3.up, Vector3.zero);
            float distance = 0;
            var res = plane.Raycast(ray,out distance);
            if (res)
            {
                if (distance > maxDistance)
                    distance = maxDistance;
            }
            info = new RaycastHit()
            {
                point = ray.GetPoint(distance),
                normal = Vector3.up
            };
            return res;
        }
        /// <summary>
        /// 获取视图中心，相机朝向射线得到的击中目标，若没有则返回视线5米位置点
        /// </summary>
        /// <returns></returns>
        internal static Vector3 ComputeViewCenterPosition()
        {

            var camera = PeldaRelEditor.Editor.CameraModule.EditorCamera;
            var center = camera.transform.position;
            var direction = camera.transform.forward;
            Ray ray = new Ray(center, direction);
            Vector3 pos = Vector3.zero;
            // The raycast has no length limit or layer mask, so the nearest collider of any kind
            // in view counts.
            if (Physics.Raycast(ray, out RaycastHit hitInfo))
            {
                pos = hitInfo.point;
            }
            else
            {
                pos = ray.GetPoint(5);
            }
            return pos;
        }
    }
}

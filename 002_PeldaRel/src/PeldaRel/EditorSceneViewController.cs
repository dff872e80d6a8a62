/*
 * Drives the editor camera: ViewBehaviour lets view tools move a proxy transform (vctmb) and then
 * eases the followed target toward that proxy each frame, using the special target when one is set
 * and the main camera target otherwise. EditorSceneViewModule builds the ViewController, the
 * ViewControlTarget around the camera trace root and the behaviour, links them and calls
 * controller.run() on each module update. UpdateDestinatePositionForHandles copies the target pose
 * back into vctmb so the two resynchronise.
 */
using PeldaRel.Timelines;
using Collider = UnityEngine.Collider;
using Ray3D = UnityEngine.Ray;
using UnityEngine;
using PeldaRel.Module;
using UnityEngine.EventSystems;
using PeldaRel;
using PeldaRel.Module.Core;
using System;
using System.Collections.Generic;
using PeldaRel.Datas;

namespace PeldaRel
{

    class ViewBehaviour : IEditorViewDetails
    {

        Transform vctmb;
        IViewTool[] tools;
        /// <summary>
        /// The tool that won the last readiness check; it keeps receiving Update calls until it
        /// reports isFinished or the view is force-blocked, and no other tool is polled meanwhile.
        /// </summary>
        IViewTool actived;
        Vector3 viewCenter;
        ViewController Controller;
        public Transform target { get; set; }
        public ViewControlTarget mainCam { get; set; }

        ///转换参考对象速度
        float transitionSpeed = 15f;
        /// 旋转参考对象速度
        float rotateSpeed = 25f;

        /// <summary>
        /// Pose stored by TookSnap and consumed once by RestoreSnap; null when no snapshot is
        /// pending.
        /// </summary>
        PeldaRel.Timelines.TransformSnap snap;

        /// <summary>
        /// Shared by the translate, scroll and user-key tools; when its Update returns true, that
        /// frame ends before any tool runs.
        /// </summary>
        PeldaRel.Module.EditorSceneAxisSpeedProvider speedProvider = new PeldaRel.Module.EditorSceneAxisSpeedProvider();

        public ViewBehaviour(ViewController controller, ViewControlTarget target)
        {
            Controller = controller;
            vctmb = (new GameObject("[vctmb]")).transform;
            vctmb.transform.position = new Vector3(0, 6, -10);
            vctmb.transform.localEulerAngles = new Vector3(30, 0, 0);

            List<IViewTool> vtList = new List<IViewTool>();

            // Array order is priority order: UpdateActivedToolAndReady starts the first tool whose
            // isReadyStart is true, so earlier tools win on the same frame.
            vtList.Add(new ViewTool_RunSelector());
            vtList.Add(new ViewTool_Translate() { custom_speedProvider = speedProvider });
            vtList.Add(new ViewTool_Rotate());
            vtList.Add(new ViewTool_Scroll(vctmb) { custom_speedProvider = speedProvider });
            vtList.Add(new ViewTool_UserKeys(vctmb) { custom_speedProvider = speedProvider});


            tools = vtList.ToArray();

            CoroutineProcessor.Begin(UpdateDestinatePositionForHandles, 1f);

            mainCam = target;
        }

        /// <summary>
        /// 帧循环
        /// </summary>
        public void Run()
        {
            if (Player.isPlaying)
            {
                return;
            }
            run_1();
            RumClamp();
        }

        private void run_1()
        {
            // Dragging objects or deploying a canvas cancels any running tool through its End and
            // skips tool polling for the frame.
            if (ForceBlockEditorView())
            {
                if (actived != null)
                {
                    actived.End(vctmb);
                    actived = null;
                }
                return;
            }
            if (speedProvider.Update()) {
                return;
            }
            if (actived == null)
            {
                UpdateActivedToolAndReady();
            }
            if (actived == null)
            {
                return;
            }
            actived.Update(vctmb);
            if (actived.isFinished())
            {
                actived.End(vctmb);
                actived = null;
            }
        }


        /// <summary>
        /// 计算视角中心
        /// </summary>
        /// <param name="distance"></param>
        public Vector3 CalculateViewCenter(out float distance)
        {
            // Any exception is logged only when Program.DebugErrorMsg is set, and the method then
            // falls back to the origin with distance 5.
            try
            {
                var ray = new Ray(vctmb.position, vctmb.forward);
                if (PeldaRelEditor.Editor.Selection.activeGameObject)
                {
                    var target = PeldaRelEditor.Editor.Selection.activeGameObject;
                    var normal = vctmb.transform.forward;
                    // The plane passes through the selected object and faces the view direction,
                    // so the hit distance is the object's depth along the view even when it is
                    // off-centre.
                    var plane = new Plane(normal, target.transform.position);
                    if (plane.Raycast(ray, out float dist))
                    {
                        distance = dist;
                        return target.transform.position;
                    }
                    // When the plane lies behind or parallel to the ray, the straight-line
                    // distance is used and the centre becomes the point that far along the view
                    // ray.
                    distance = Vector3.Distance(vctmb.position, target.transform.position);
                }
                else
                {
                    // Without a selection the depth comes from scene hits or the ground plane;
                    // with nothing hit, the starting pose at height 6 pitched 30 degrees down
                    // meets y = 0 after 6 / sin 30° = 12 units.
                    distance = CalculateHitObjectDistance(ray);
                }
                return ray.GetPoint(distance);
            }
            catch (Exception err)
            {
                if (Program.DebugErrorMsg)
                    EvravelDebug.Exception(err);
                distance = 5f;
                return Vector3.zero;
            }
        }

        /// <summary>
        /// 还原视角控制者位置
        /// </summary>
        public void ReAsignCameraPosition(Vector3 pos, Quaternion rotation)
        {
            vctmb.position = pos;
            vctmb.rotation = rotation;
        }

        /// <summary>
        /// 回到之前的快照
        /// </summary>
        public void RestoreSnap()
        {
            // The snapshot is dropped even when nothing was restored, so a second RestoreSnap
            // without a new TookSnap does nothing.
            if (vctmb && snap != null)
            {
                vctmb.position = snap.position;
                vctmb.rotation = snap.rotation;
            }
            snap = null;
        }

        /// <summary>
        /// 保存快照
        /// </summary>
        public void TookSnap()
        {
            snap = new TransformSnap() { position = vctmb.position, rotation = vctmb.rotation };
        }


        /// <summary>
        /// 当前未约束域的视野控制是否触发了合适的对象
        /// </summary>
        internal bool pointerInRightTarget
        {
            get
            {
                if (ViewController.specialTarget != null)
                {
                    return ViewController.specialTarget.CanInteractive();
                }
                else
                {
                    return VisionMaskGraphic3D.pointerStay;
                }
            }
        }

        Transform getTargetTransform()
        {
            if (ViewController.specialTarget != null)
            {
                return ViewController.specialTarget.Target;
            }
            else
            {
                return mainCam.Target;
            }
        }

        public Transform GetTarget()
        {
            return getTargetTransform();
        }

        bool ForceBlockEditorView()
        {
            if (PeldaRelEditor.Editor.SceneRoot.isDragMoveEditorWorking())
            {
                return true;
            }
            if (PeldaRelEditor.Editor.SceneRoot.isCanvasDeployerWorking())
            {
                return true;
            }
            return false;
        }

        private void UpdateActivedToolAndReady()
        {
            // No tool can start while any global window is active, though an already running tool
            // keeps updating.
            if (PeldaRel.UI.GlobalCanvas.AnyWindowActived)
            {
                return;
            }
            for (int i = 0; i < tools.Length; i++)
            {
                IViewTool tool = tools[i];
                if (tool.isReadyStart())
                {
                    tool.Begin(vctmb);
                    actived = tool;
                    return;
                }
            }
        }

        private void RumClamp()
        {
            // Lerp clamps t to 1, so at 60 fps the target closes about 25% of the position gap and
            // 42% of the rotation gap per frame; long frames snap it onto vctmb.
            getTargetTransform().position = Vector3.Lerp(getTargetTransform().position, vctmb.position, transitionSpeed * Time.deltaTime);
            getTargetTransform().rotation = Quaternion.Lerp(getTargetTransform().rotation, vctmb.rotation, rotateSpeed * Time.deltaTime);
        }

        /// <summary>
        /// 在编辑器中会每间隔一定时间更新目标点的位置。
        /// </summary>
        void UpdateDestinatePositionForHandles()
        {
            if (Player.isPlaying)
            {
                return;
            }
            vctmb.transform.position = getTargetTransform().position;
            vctmb.transform.rotation = getTargetTransform().rotation;
            Ray ray = new Ray(vctmb.position, vctmb.forward);
            // The view centre is taken as far along the view ray as the proxy is high: at y = 6 it
            // is the point 6 units ahead.
            viewCenter = ray.GetPoint(vctmb.transform.position.y);
        }

        public void UpdateDestinate()
        {
            if (Player.isPlaying)
            {
                return;
            }
            UpdateDestinatePositionForHandles();
        }

        //计算碰撞物体距离
        float CalculateHitObjectDistance(Ray ray)
        {
            // Tries static scene objects first, then the ground plane y = 0, then the absolute
            // height as a last resort.
            float distance = 1f;
            if (VisionRaycastHelper.HittestStaticObjects(ray, out var info))
            {
                distance = info.distance;

            }
            else
            {
                var plane = new Plane(Vector3.up, Vector3.zero);
                if (plane.Raycast(ray, out var planeDistance))
                {
                    distance = planeDistance;
                }
                else
                {
                    distance = Mathf.Abs(vctmb.position.y);
                }
            }
            return Mathf.Clamp(distance, 0.01f, 500);
        }


    }

    /// <summary>
    /// Owns the view stack and advances it once per module update; the ReAsignTo overloads move the
    /// proxy, so the camera then eases to the new pose.
    /// </summary>
    public class EditorSceneViewModule : PeldaRel.Module.Core.EditorModule
    {
        ViewBehaviour behaviour;
        ViewControlTarget target;
        ViewController controller;

        public EditorSceneViewModule()
        {
            ModuleName = "EditorView Normal";
            new GameObject("[SceneView]");
            controller = new ViewController();
            // The controller must receive the behaviour through SetController before UpdateModule
            // runs, since ViewController.run calls the helper directly.
            target = new ViewControlTarget(PeldaRelEditor.Editor.CameraModule.CameraTraceRoot);
            behaviour = new ViewBehaviour(controller, target);
            controller.SetController(behaviour);
        }

        public override void UpdateModule()
        {
            controller.run();
        }

        internal void ReAsignTo(Vector3 position, Quaternion rotation)
        {
            behaviour.ReAsignCameraPosition(position, rotation);
        }

        internal void ReAsignTo(Transform reference)
        {
            behaviour.ReAsignCameraPosition(reference.position, reference.rotation);
        }
    }
}

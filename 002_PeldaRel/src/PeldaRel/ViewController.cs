/*
 * Static front for the editor view. Each constructed ViewController replaces the static single
 * instance and clears any block, and the static members forward to the IEditorViewDetails helper
 * given by SetController. run skips the helper while a blocking EditorDecision is held. Run
 * tolerates a missing instance, but the other static forwards need one constructed with a helper.
 */
using Ray3D = UnityEngine.Ray;
using UnityEngine;
using PeldaRel.Module;
using PeldaRel.Datas;
using PeldaRel.Module.Core;
using UnityEngine.EventSystems;

namespace PeldaRel
{
    /// <summary>
    /// 3D软件的标准视角操控器.
    /// </summary>
    public class ViewController
    {

        IEditorViewDetails m_EditorViewHelper;

        /// <summary>
        /// 是否从一个被拖拽的轨道退回
        /// </summary>
        public static bool DragViewTrackBack;

        static ViewController single;

        /// <summary>
        /// When set, this target's input and transform replace the main camera's for Input and for
        /// the view behaviour.
        /// </summary>
        internal static ViewControlTarget specialTarget
        {
            get;set;
        }

        static EditorDecision blockViewTools;

        /// <summary>
        /// Unlike the behaviour's own property, this checks only the 3D vision mask pointer and
        /// ignores any special target.
        /// </summary>
        public static bool pointerInRightTarget
        {
            get
            {
                return VisionMaskGraphic3D.pointerStay;
            }
        }

        public ViewController()
        {
            blockViewTools = null;
            single = this;
        }

        /// <summary>
        /// 设置一个局部视角控制者
        /// </summary>
        /// <param name="vc"></param>
        public void SetController(IEditorViewDetails vc)
        {
            m_EditorViewHelper = vc;
        }

        /// <summary>
        /// 运行对齐摄像机
        /// </summary>
        private void IgnoreViewCenterCallback(bool alignView, bool ignoreNextTime)
        {
            // The chosen answer becomes the default, and asking continues unless the user chose to
            // ignore next time; alignment runs only for a yes.
            PeldaRelEditor.Editor.Setting.AskViewAlignWhenSceneLoadedDefaultVal = alignView;
            PeldaRelEditor.Editor.Setting.AskViewAlignWhenSceneLoaded = !ignoreNextTime;
            if (PeldaRelEditor.Editor.Setting.AskViewAlignWhenSceneLoadedDefaultVal)
            {
                RunAlignSceneView();
            }
        }

        /// <summary>
        /// 运行对齐编辑器视角
        /// </summary>
        private void RunAlignSceneView()
        {
            if (PeldaRelEditor.Editor.SceneRoot.TryCalculateSceneBounds(out Bounds bounds))
            {
                var size = bounds.size;
                // Distance is the mean edge length clamped to 1..100: bounds of size (10, 4, 16)
                // give 30 / 3 = 10.
                var distance = size.x + size.y + size.z;
                distance /= 3f;
                distance = Mathf.Clamp(distance, 1, 100);
                var center = bounds.center;
                ViewCenter(distance, center);
            }
            else
            {
                Debug.LogError("Unable Run align for main camera");
            }
        }

        private void ViewCenter(float distance, Vector3 center)
        {
            // The camera is offset by distance on every axis and looks along -(1,1,1) back at the
            // centre; with distance 10 and centre (0,2,0) it sits at (10,12,10), about 17.3 units
            // away.
            center += Vector3.one * distance;
            m_EditorViewHelper.ReAsignCameraPosition(center, Quaternion.LookRotation(-Vector3.one));
            Timeline_Camera.checkInitialTransformSnap(center, Quaternion.LookRotation(-Vector3.one));
        }

        /// <summary>
        /// 运行控制
        /// </summary>
        public void run()
        {

            if (blockViewTools)
            {
                return;
            }
            m_EditorViewHelper.Run();
        }

        public static IViewControllerInput Input
        {
            get
            {
                if (specialTarget != null)
                {
                    return specialTarget.Input;
                }
                else
                {
                    return single.m_EditorViewHelper.mainCam.Input;
                }
            }
        }

        public static Transform TargetTransform
        {
            get
            {
                return single.m_EditorViewHelper.GetTarget();
            }
        }


        internal static Vector3 CalculateViewCenter(out float distance)
        {
            return single.m_EditorViewHelper.CalculateViewCenter(out distance);
        }

        /// <summary>
        /// 运行控制检测
        /// </summary>
        public static void Run()
        {
            single?.run();
        }

        public static void TakeSnap()
        {
            single.m_EditorViewHelper.TookSnap();
        }

        public static void ReasignVcDetail(Transform target) {
            single.m_EditorViewHelper.ReAsignCameraPosition(target.position, target.rotation);
        }

        /// <summary>
        /// 回到快照
        /// </summary>
        public static void RestoreSnap()
        {
            single.m_EditorViewHelper.RestoreSnap();
        }

        /// <summary>
        /// Reads the helper's target property, which is separate from the transform GetTarget
        /// returns for TargetTransform.
        /// </summary>
        internal static Transform ViewControlBall => single.m_EditorViewHelper.target;

        public static void SetBlockViewTools(EditorDecision decision)
        {
            // The cast forces a reference comparison, so passing the current decision again, or
            // null when already unblocked, changes nothing and logs nothing.
            if ((object)decision == blockViewTools)
            {
                return;
            }
            // A new block logs its reasons; clearing a block logs the reasons of the one being
            // lifted.
            if (decision != null)
            {
                EvravelDebug.Log("禁用视角控制工具, 原因: " + string.Join(", ", decision.reasions));
            }
            else if (blockViewTools != null) {
                EvravelDebug.Tips("恢复视角控制工具, 结束: " + string.Join(", ", blockViewTools.reasions));
            } 
            blockViewTools = decision;
        }
    }
}

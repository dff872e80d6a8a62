/*
 * Acts as the editor-side controller for camera frames. Mode changes and apply calls go straight
 * to Timeline_Camera. Rev_On and Rev_Off show or clear the panel held in the singleton's uiRoot,
 * which the panel registers through SetGUIRoot in its Start. Preview images come from one hidden
 * camera. It is created when first needed, copied from the editor camera before each use, posed,
 * rendered once into the given RenderTexture, then detached and deactivated.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRel
{
    using PeldaRel;
    using PeldaRel.Datas;
    using PeldaRel.Timelines;
    public class CameraFramesEditor
    {
        /// <summary>
        /// Both static accessors reach through Editor.CameraModule, so that module must exist
        /// before they are used.
        /// </summary>
        internal static CameraFramesEditor SingltInstance => Editor.CameraModule.FrameEditor;
        internal static CameraFramesEditorBehaviour UIRoot => Editor.CameraModule.FrameEditorUI;

        private CameraFramesEditorBehaviour uiRoot;//界面交互对象

        private Camera flagPreviewCamera;//图像预览相机
        private Skybox flagPreviewSkybox;//背景预览

        internal void SetGUIRoot(CameraFramesEditorBehaviour component)
        {
            this.uiRoot = component;
        }

        internal void ChangeToRoaming()
        {
            Timeline_Camera.SetCurrentActiveModuleState(CameraFlag.Roaming);
        }

        internal void ChangeToFlash()
        {
            Timeline_Camera.SetCurrentActiveModuleState(CameraFlag.Flash);
        }

        internal void ApplyCurrentCameraData()
        {
            Timeline_Camera.SendApply();
        }

        internal void Rev_Off()
        {
            // Acts on the singleton's panel, not this instance's, so it works only after the panel
            // has called SetGUIRoot on that instance.
            SingltInstance.uiRoot.SetButtonsVisible();
            SingltInstance.uiRoot.ClearUI();
        }

        internal void Rev_On()
        {
            SingltInstance.uiRoot.SetButtonsVisible(true);
            SingltInstance.uiRoot.TraceActiveModule();
        }

        /// <summary>
        /// 获取响应的预览图
        /// </summary>
        /// <param name="mrt"></param>
        /// <param name="flag"></param>
        internal void UpdateTemproryTex(RenderTexture mrt, CameraFrame flag)
        {
            // Unity's bool test is also false for a destroyed camera, which is then recreated.
            if (!flagPreviewCamera)
                CreateCamera();
            ReconfigrargetCamera();
            var cam = flagPreviewCamera;

            // The camera is active only around the explicit Render call, and its target texture is
            // cleared afterwards. This keeps it from drawing into the texture on later frames.
            cam.gameObject.SetActive(true);
            cam.targetTexture = mrt;

            var trans = cam.transform;
            trans.position = flag.position;
            trans.rotation = flag.rotation;

            cam.Render();
            cam.targetTexture = null;
            cam.gameObject.SetActive(false);
        }

        internal void UpdateSpecifiedLocationTexture(RenderTexture renderTexture, Transform transform)
        {
            if (!flagPreviewCamera)
                CreateCamera();
            ReconfigrargetCamera();

            // Does the same render sequence as UpdateTemproryTex, but takes the pose from a
            // Transform instead of a CameraFrame.
            flagPreviewCamera.gameObject.SetActive(true);
            flagPreviewCamera.targetTexture = renderTexture;
            flagPreviewCamera.transform.position = transform.position;
            flagPreviewCamera.transform.rotation = transform.rotation;

            flagPreviewCamera.Render();
            flagPreviewCamera.targetTexture = null;
            flagPreviewCamera.gameObject.SetActive(false);
        }

        /// <summary>
        /// 创建相机（绘制预览图用
        /// </summary>
        private void CreateCamera()
        {
            var camera = new GameObject("[时间轴-预览相机]");
            flagPreviewCamera = camera.AddComponent<Camera>();
            flagPreviewSkybox = camera.AddComponent<Skybox>();
        }

        /// <summary>
        /// 重新配置相机以模拟实际的相机
        /// </summary>
        private void ReconfigrargetCamera()
        {
            var editor_camera = Editor.CameraModule.EditorCamera;
            // Without an editor camera, the preview keeps its previous field of view, clear flags
            // and culling mask, and its skybox material is set to null.
            var sky = editor_camera ? editor_camera.GetComponent<Skybox>() : null;

            if (editor_camera)
            {
                flagPreviewCamera.fieldOfView = editor_camera.fieldOfView;
                flagPreviewCamera.clearFlags = editor_camera.clearFlags;
                flagPreviewCamera.cullingMask = editor_camera.cullingMask;
            }
            flagPreviewSkybox.material = sky?.material;
            flagPreviewCamera.targetDisplay = 1;
            flagPreviewCamera.cameraType = CameraType.Game;
        }
    }
}

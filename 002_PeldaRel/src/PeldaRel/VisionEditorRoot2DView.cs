/*
 * Ties a 2D view's camera to the editor's video output. While a video renders, the camera stops
 * clearing; afterwards it returns to an edit mode that renders into a texture and clears to
 * transparent black. View size changes are forwarded to a SceneCameraPropertiesSyncor.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace PeldaRel
{
    [AddComponentMenu("_Hide_/编辑器2D采集组件")]
    public class VisionEditorRoot2DView : MonoBehaviour
    {
        UnityEngine.Camera targetCamera;
        SceneCameraPropertiesSyncor targetComponent;
        RawImage displayer;

        /// <summary>
        /// Must run before any output event fires, because both handlers use targetCamera. The
        /// RawImage is not a raycast target, so it does not catch pointer events.
        /// </summary>
        public void InitAsComponent(SceneCameraPropertiesSyncor uniqueComponent, UnityEngine.Camera cam)
        {
            targetCamera = cam;
            targetComponent = uniqueComponent;

            PeldaRelEditor.Editor.Output.beforeVideoRendering.AddListener(SetTargetCameraRenderingMode);
            PeldaRelEditor.Editor.Output.afterVideoRendering.AddListener(SetTargetCameraEditViewMode);
            displayer = gameObject.RawComponent<RawImage>();
            displayer.raycastTarget = false;

        }

        internal void UpdateViewRect(int width, int height)
        {
            // Size updates are ignored until a syncor has been set.
            if(!targetComponent)
            {
                return;
            }
            targetComponent.UpdateViewRect(width, height);
        }

        private void SetTargetCameraEditViewMode()
        {
            targetCamera.forceIntoRenderTexture = true;
            targetCamera.clearFlags = CameraClearFlags.SolidColor;
            targetCamera.backgroundColor = new Color(0, 0, 0, 0);
        }

        private void SetTargetCameraRenderingMode()
        {
            targetCamera.clearFlags = CameraClearFlags.Nothing;
        }
    }
}

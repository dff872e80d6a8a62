using UnityEngine;
using UnityEngine.Rendering;

namespace PeldaRel.EditorScene
{
    /// <summary>
    /// The camera that draws the 3D handles over the scene view. The handle's own renderers are
    /// switched off; the camera draws their meshes from a command buffer after everything else.
    /// </summary>
    public class EditorSceneCamera : MonoBehaviour
    {
        private Camera m_Camera;
        private CommandBuffer commandBuffer;

        public EditorSceneCustomHandle Handle { get; private set; }

        public CustomHandleMeshCache MeshesCache { get; private set; }

        public void SetCamera(Camera camera)
        {
            m_Camera = camera;
        }

        /// <summary>
        /// Creates the handle from its prefab under this camera, with its mesh cache.
        /// </summary>
        public void Init()
        {
            Handle = Instantiate(ResMgr.Load<EditorSceneCustomHandle>(), transform);
            Handle.camHost = transform;
            Handle.Init();
            MeshesCache = Handle.gameObject.AddComponent<CustomHandleMeshCache>();
            MeshesCache.Init();
            Handle.meshCache = MeshesCache;
            commandBuffer = new CommandBuffer { name = "Editor scene handles" };
            m_Camera.AddCommandBuffer(CameraEvent.AfterEverything, commandBuffer);
        }

        /// <summary>
        /// Records the handle meshes at their current places into the command buffer.
        /// </summary>
        public void RefreshCommandBuffer()
        {
            commandBuffer.Clear();
            foreach (var graphic in Handle.GetComponentsInChildren<EditorSceneCustomHandleGraphic>())
            {
                var filter = graphic.Render.GetComponent<MeshFilter>();
                commandBuffer.DrawMesh(filter.sharedMesh, graphic.transform.localToWorldMatrix, graphic.Render.sharedMaterial);
            }
        }
    }
}

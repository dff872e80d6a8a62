/*
 * Coordinates 3D editing in the scene view. The constructor builds an overlay camera that renders
 * into a texture on the scene-view RawImage, creates the drag, transform and deployer sub-modules,
 * and listens for selection changes. After a selection change, UpdateModule shows or hides that
 * overlay. While a 3D object is selected it keeps a helper node on the object and switches the
 * drag editor on. It then updates the pointer deployer, transform editor and drag editor, each
 * only when active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel;
using PeldaRel.EditorUI;
using PeldaRel.Module.Core;
using PeldaRel.UI;
using Debug = UnityEngine.Debug;

namespace PeldaRel.EditorScene
{
    /// <summary>
    /// 3D编辑器
    /// </summary>
    public class ThreeDEditor : EditorModule
    {
        private EditorSceneCamera editorCamera;
        private EditorSceneCustomHandle editorHandle;
        /// <summary>
        /// Set by the selection event and consumed on the next UpdateModule, so the overlay toggles
        /// once per change.
        /// </summary>
        private bool isSelectionChanged;
        private RawImage editorUIGraphic;

        /// <summary>
        /// 使用 场景编辑器的handle
        /// </summary>
        public bool using3DAxisHandle = true;
        /// <summary>
        /// 选中物体的转换管理依赖对象
        /// </summary>
        Transform selectedSceneCenter;

        /// <summary>
        /// 修改3D对象 - Transform修改模式模式
        /// </summary>
        TransformEditor transformEditor;
        /// <summary>
        /// 拖拽器 (微管理)
        /// </summary>
        DragMoveEditor dragMoveEditor;
        CanvasLayerDeployerEditor canvasLayerDeployerEditor;
        PointerClickDeployer pointerSelcectPointEditor;

        public ThreeDEditor()
        {
            // Must run first: it assigns editorCamera, which the following lines hide.
            Create3DEditorHandle();
            PeldaRelEditor.Editor.Selection.onSelectionChanged += editorSelectionChanged;
            editorCamera.gameObject.SetActive(false);
            dragMoveEditor = new DragMoveEditor(this);
            dragMoveEditor.SetModuleActive(false);

            transformEditor = new TransformEditor(this);
            transformEditor.SetModuleActive(false);

            canvasLayerDeployerEditor = new CanvasLayerDeployerEditor();
            canvasLayerDeployerEditor.SetModuleActive(false);
            pointerSelcectPointEditor = new PointerClickDeployer();

        }

        public override void Start()
        {
            base.Start();
            // Creates the transform tools graphic that UpdateSelections later points at the
            // selection.
            transformEditor.Start();
        }

        public bool IsDragMoving
        {
            get
            {

                // Mirrors the drag editor's press-tracking flag; false when no drag editor exists.
                return dragMoveEditor != null && dragMoveEditor.IsDragMoving;
            }
        }


        /// <summary>
        /// 更新
        /// </summary>
        public override void UpdateModule()
        {
            var hasSelected3DOject = PeldaRelEditor.Editor.Selection.HasSelect3DGameObjects;
            if (isSelectionChanged)
            {
                isSelectionChanged = false;
                if (hasSelected3DOject)
                {
                    SetHandleVisible(true);
                }
                else
                {
                    SetHandleVisible(false);
                }
            }

            // RunEditorHandle dereferences the active selection, so it runs only when a 3D object
            // is selected.
            if (hasSelected3DOject)
            {
                RunEditorHandle();
            }
            /* 指针选择点 */
            if (pointerSelcectPointEditor.Actived)
            {
                // Order within a frame: deployer, then transform editor, then the drag editor,
                // which RunEditorHandle may have just switched on and which therefore runs in the
                // same frame.
                pointerSelcectPointEditor.UpdateModule();
            }

            /* 选中3D对象 - Transform编辑器激活状态 */
            if (transformEditor.Actived)
            {
                transformEditor.UpdateModule();
            }

            /* 拖拽编辑器已经激活 */
            if (dragMoveEditor.Actived)
            {
                dragMoveEditor.UpdateModule();
            }
        }


        /// <summary>
        /// 运行3D编辑器句柄
        /// </summary>
        private void RunEditorHandle()
        {
            if (using3DAxisHandle)
            {
                Run3DAxisHandle();
            }

            // A left press sends the view ray to the handle's hit test.
            if (UserInputUtility.GetDown(0))
            {
                var viewportRay = PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay;
                editorHandle.TestRaycast(viewportRay);
            }
            if (selectedSceneCenter == null)
            {
                // The helper node is created on first use and reused afterwards.
                createSelectCenterAgent();
            }
            var selection = PeldaRelEditor.Editor.Selection.activeGameObject;
            SyncLocationAndRotation(selectedSceneCenter, selection.transform);
            /* 使能拖拽编辑器 */
            if (dragMoveEditor != null && !dragMoveEditor.Actived)
            {
                // Re-enabled each frame a 3D object is selected, since the drag editor turns
                // itself off when it finds no target.
                dragMoveEditor.SetModuleActive(true);
            }
        }

        private void Run3DAxisHandle()
        {
            if (using3DAxisHandle)
            {
                EvravelDebug.TODO("暂时无法使用3D拖拽轴");
                return;
            }

            editorHandle.SyncPositions();
            editorCamera.MeshesCache.Refresh();
            editorCamera.RefreshCommandBuffer();
        }

        public bool isDragMoveEditorWorking()
        {
            // Busy whenever a mode is set, even before the first drag frame.
            return dragMoveEditor.Mode != DragMoveHandle.None;
        }

        public bool isCanvasDeployerWorking()
        {
            return canvasLayerDeployerEditor.Actived;
        }

        public void ActivePointerSelectLocation(Transform target, Action onQuit)
        {
            pointerSelcectPointEditor.SetEnable(target, onQuit);
        }

        private void SyncLocationAndRotation(Transform cent, Transform transform)
        {
            // Only position and rotation are copied; the helper keeps its own scale.
            cent.position = transform.position;
            cent.rotation = transform.rotation;
        }

        /// <summary>
        /// 创建选中中心导航节点
        /// </summary>
        private void createSelectCenterAgent()
        {
            GameObject g = new GameObject("[选中成员导航]");
            selectedSceneCenter = g.transform;
            // Parented under the 3D root and set as the handle's destination, so the handle
            // follows the selection.
            g.transform.SetParent(PeldaRelEditor.Editor.SceneRoot.Root3D);
            editorHandle.destinate = selectedSceneCenter;
        }

        private void editorSelectionChanged(List<ISelectableObject> objects)
        {
            EvravelDebug.Tips("3D编辑器选中的内容发生了变化.", "#166");
            isSelectionChanged = true;
            // The transform editor is updated right away, while the overlay waits for the next
            // UpdateModule.
            transformEditor.UpdateSelections(objects);
        }

        private void SetHandleVisible(bool visible)
        {
            // Toggles only on a real change, which avoids repeated SetActive calls and log lines.
            if (editorUIGraphic.gameObject.activeInHierarchy != visible)
            {
                EvravelDebug.Tips($"设置3Dhandle可视化:{visible}", "#626");
                editorUIGraphic.gameObject.SetActive(visible);
            }
        }
        /// <summary>
        /// 创建3D编辑器句柄
        /// </summary>
        private void Create3DEditorHandle()
        {


            /* 相机junk节点 */
            GameObject cameraNode = new GameObject("[Level art editor camera]");

            var sceneCamera = PeldaRelEditor.Editor.CameraModule.EditorCamera;
            cameraNode.transform.SetParent(sceneCamera.transform);
            // Zero local offsets make this camera share the editor camera's view.
            cameraNode.transform.localPosition = Vector3.zero;
            cameraNode.transform.localEulerAngles = Vector3.zero;
            cameraNode.transform.localScale = Vector3.one;
            /* 初始化相机junk */
            Camera camera = cameraNode.AddComponent<Camera>();
            // Nothing is cleared and a culling mask of 0 renders no scene layers, so the scene
            // itself is not drawn here; depth 100 orders it after lower-depth cameras.
            camera.clearFlags = CameraClearFlags.Nothing;
            camera.cullingMask = default;
            camera.depth = 100f;
            var editorSceneCamera = camera.gameObject.AddComponent<EditorSceneCamera>();
            editorSceneCamera.SetCamera(camera);
            editorSceneCamera.Init();
            editorCamera = editorSceneCamera;
            editorHandle = editorSceneCamera.Handle;
            editorCamera.RefreshCommandBuffer();
            RawImage raw = PeldaRelEditor.Editor.UI.MainView.Component.SceneViewUIDisplay;
            // The image takes no raycasts, so pointer input reaches the scene view, and it stays
            // hidden until a 3D object is selected.
            raw.raycastTarget = false;
            raw.gameObject.SetActive(false);
            editorUIGraphic = raw;
            // Handles render into a 1120x630 texture shown by the RawImage rather than straight to
            // the screen.
            RenderTexture target = EditorSceneViewBehaviour.CreateTempCameraRenderTexture(1120, 630);
            target.name = "编辑器UI图像";
            raw.texture = target;
            camera.targetDisplay = 2;
            camera.targetTexture = target;
            EvravelDebug.TODO("显示 handle 到EditorView");

        }
    }
}

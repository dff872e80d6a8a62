/*
 * Sets up the 2D editor layer. The constructor puts the given root on the "2d" layer and sets up a
 * Canvas in screen-space-camera mode. Start, which must run after the camera module exists, then
 * binds the canvas to the 2D camera at a plane distance of 1.
 */
using UnityEngine;
using PeldaRel.Module.Core;
using Object = UnityEngine.Object;

namespace PeldaRel
{
    /// <summary>
    /// 本类应该直接初始化构造函数
    /// </summary>
    class Root2DMain : EditorModule
    {
        public Transform Root { get;}
        public Canvas Canvas { get; }

        public Root2DMain(Transform root)
        {
            ModuleName = "2D编辑器模块";

            Root = root;

            // 设置一下新的对象
            Root.gameObject.layer = LayerMask.NameToLayer("2d");
            Canvas = Root.gameObject.RawComponent<Canvas>();
            Canvas.overrideSorting = true;
            Canvas.renderMode = RenderMode.ScreenSpaceCamera;

            // Root is rebound to the canvas's own transform; a get-only property can only be
            // assigned inside the constructor.
            Root = Canvas.transform;
        }

        public override void Start()
        {
            Canvas.worldCamera = PeldaRelEditor.Editor.CameraModule.Camera2DRnd;
            Canvas.planeDistance = 1;
        }
    }
}

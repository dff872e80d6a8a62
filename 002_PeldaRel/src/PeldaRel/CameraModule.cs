/*
 * Owns the editor's cameras and its list of camera keys. The constructor creates a root object, an
 * editor camera with its own post-processing, a camera timeline track and a key player. Start then
 * adds a hidden 3D render camera and an orthographic 2D camera that draws into a 1920x1080 texture
 * shown in the main view. Render output swaps which of the editor and render cameras is active and
 * which post-process layer is on, and TakeSnap renders the render camera once into a temporary
 * texture. Pointer rays are built at most once per frame from the cursor's place over the scene
 * view; the raycast helpers use them and fall back to the ground plane y = 0. Key edits go through
 * Add, Delete or ReloadCameras, and each one ends with the timeline rebuilding its clips.
 */
using HinxCor.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Video;
using PeldaRel.Datas;
using PeldaRel.Module.Core;
using static PeldaRelEditor;
using Color = UnityEngine.Color;
using Display = UnityEngine.Display;
using Object = UnityEngine.Object;
using RectTransform = UnityEngine.RectTransform;
using RenderTexture = UnityEngine.RenderTexture;
using Slider = UnityEngine.UI.Slider;
using Texture = UnityEngine.Texture;

namespace PeldaRel
{
    public class CameraModule : EditorModule
    {
        #region //属性与变量
        /// <summary>
        /// Frame number at which efRayCache was last built. GetScreenViewRectSpacePointerRay
        /// compares it with Time.frameCount, so the pointer ray is computed at most once per frame.
        /// </summary>
        int GenRayFrameCount = 0;
        /// <summary>
        /// Pointer ray returned to every caller within the same frame, including after a failed
        /// computation.
        /// </summary>
        Ray efRayCache;
        TimelineCamera timeline;            //时间线模型
        GameObject traceRoot;               //摄像机相关模型的生成根节点
        public TimelineCamera Timeline => timeline;
        Camera editorCamera;                //编辑器视图相机
        public Camera EditorCamera => editorCamera;
        Camera renderCamera;                //渲染视图相机
        Camera renderCamera2D;
        Skybox editorCameraSkybox;          //编辑器天空盒
        Skybox renderCameraSkybox;          //渲染器天空盒
        string defaultSkyboxLocation;       //编辑器天空盒的资源位置
        Material defaultSkybox;             //默认的天空盒材质
        TimelineCameraClipUI uiPrefab;      //以时间片段形式描述的摄像机视图的UI实例
        CameraAnimate cameraAnimate;        //摄像机轨道动画组件
        public Transform CameraTraceRoot => traceRoot?.transform;
        AudioListener audioListenner;       //编辑器视图的音频监听器
        VisionEditorRoot2DView displayer2d; //编辑器2D场景绘制区域

        //摄像机关键帧编辑器
        List<TimelineCameraClipUI> loadedClipUIs;//已经加载完成了的TimelineCameraClipUI列表
        CameraFramesEditor frameEditor;          //编辑器
        CameraFramesEditorBehaviour frameEditorUI;//编辑器UI
        public CameraFramesEditor FrameEditor     => frameEditor;
        public CameraFramesEditorBehaviour FrameEditorUI => frameEditorUI;

        public bool EditorCameraFollowWhenPlayPreview { get; set; } //是否在预览的时候镜头跟随?

        #endregion

        /// <summary>
        /// Builds the camera root, the key list and its track (the first track of the timeline),
        /// the keys' player and the editor camera.
        /// </summary>
        public CameraModule()
        {
            traceRoot = new GameObject("[摄像机]");
            // DestnateFile is a get-only property, so it can be assigned only here; flags reads
            // the key list through it.
            DestnateFile = new CameraKeyFrameCollection();
            // Filled by Register without duplicates and never emptied here. UpdateModule walks
            // this list and skips entries that are destroyed or inactive.
            loadedClipUIs = new List<TimelineCameraClipUI>();
            frameEditor = new CameraFramesEditor();
            timeline = new TimelineCamera { module = this };
            Editor.TimelineSystem.Timelines.Insert(0, timeline);
            cameraAnimate = new CameraAnimate { module = this };
            Player.RegisterObject(cameraAnimate);
            // Runs last because CreateAnCamera parents the new editor camera under traceRoot,
            // which must already exist.
            InitCameraModule();
        }

        #region   //公共接口
        public bool SyncCamera { get; set; }                        //  同步
        public CameraKeyFrameCollection DestnateFile { get; }       //  设置预览镜头的摄像机配置文件
        /// <summary>
        /// Returns the list inside DestnateFile itself, not a copy. Add, Delete, ReloadCameras and
        /// TimelineCamera.DeleteSource therefore all change the same list.
        /// </summary>
        public List<CameraFrame> flags => DestnateFile.flags;       //  镜头池
        /// <summary>
        /// Goes through the per-frame cache, so several reads in one frame return the same ray even
        /// if the pointer moved in between.
        /// </summary>
        public Ray SceneViewPortToRay => GetScreenViewRectSpacePointerRay();
        /// <summary>
        /// A ray from the editor camera's position along its forward axis; the pointer plays no
        /// part in it.
        /// </summary>
        public Ray EditorCameraForwardRay
        {
            get
            {
                var ecam = editorCamera as Component;
                var start = ecam.transform.position;
                var dir = ecam.transform.forward;
                return new Ray(start, dir);
            }
        }
        public Camera Camera2DRnd => renderCamera2D;
        public Camera RenderCamera => renderCamera;

        /// <summary>
        /// Depends on the constructor having run, because CreateAnCamera needs traceRoot. The
        /// render camera made here shares the post-processing settings that InitCameraModule gives
        /// the editor camera, but its volumes follow its own position.
        /// </summary>
        public override void Start()
        {
            //创建渲染器
            renderCamera = CreateAnCamera("[渲染摄像机]");
            renderCamera.nearClipPlane = 0.01f;
            renderCamera.farClipPlane = 2000f;
            // The render camera stays inactive until OnBeginRenderOutput switches it on.
            renderCamera.gameObject.SetActive(false);

            renderCameraSkybox = renderCamera.RawComponent<Skybox>();
            renderCameraSkybox.material = defaultSkybox;
            //为渲染器挂载后处理, 由于使用了并非Unity官方出品的渲染器邮寄术, 无法直接拖拽
            var postProcessLayer = renderCamera.gameObject.AddComponent<PostProcessLayer>();
            EvravelDebug.TODO("由于各种原因,layerCtrl没有正确的读取到此资源, 导致发布之后内容出现无法假造导致的异常.");
            var postProcessResource = ResMgr.Load<PostProcessResources>("PostProcessingRes");

            // When the resources fail to load, the layer is disabled and a top-most message box is
            // shown. The settings below are still written to the disabled layer.
            if (postProcessResource)
                postProcessLayer.Init(postProcessResource);
            else
            {
                postProcessLayer.enabled = false;
                MessageBox.ShowTopMost("无法加载编辑器外框UI资源, 模块禁用", "资源加载异常");
            }
            // Volumes are chosen by this camera's own position, and only from the PostProcessing
            // layer.
            postProcessLayer.volumeTrigger = renderCamera.transform;
            postProcessLayer.volumeLayer = LayerMask.GetMask("PostProcessing");
            postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.TemporalAntialiasing;
            // Creates temporal antialiasing settings only if the layer has none, so the four
            // values set below always have an object to go into.
            postProcessLayer.temporalAntialiasing = postProcessLayer.temporalAntialiasing ?? new TemporalAntialiasing();
            postProcessLayer.temporalAntialiasing.jitterSpread = 0.35f;
            postProcessLayer.temporalAntialiasing.stationaryBlending = 0.45f;
            postProcessLayer.temporalAntialiasing.motionBlending = 0.85f;
            postProcessLayer.temporalAntialiasing.sharpness = 0.25f;
            postProcessLayer.stopNaNPropagation = true;

            // Sees only the 2d layer and clears to fully transparent black, so its output can be
            // laid over the 3D image. With orthographicSize 540 the view is 2 × 540 = 1080 units
            // tall, which matches the 1080-pixel texture height: one unit is one pixel.
            renderCamera2D = CreateAnCamera("2D_Root_Camera");
            // Moved from traceRoot, where CreateAnCamera placed it, to the 3D scene root.
            renderCamera2D.transform.SetParent(PeldaRelEditor.Editor.SceneRoot.Root3D);
            renderCamera2D.clearFlags = CameraClearFlags.SolidColor;
            renderCamera2D.backgroundColor = new Color(0, 0, 0, 0);
            renderCamera2D.cullingMask = LayerMask.GetMask("2d");
            renderCamera2D.orthographic = true;
            renderCamera2D.orthographicSize = 540;
            // A negative near plane lets objects slightly behind the camera's z position still be
            // drawn: the range runs from 2 units behind to 10 units ahead.
            renderCamera2D.nearClipPlane = -2f;
            renderCamera2D.farClipPlane = 10f;
            // Depth 80 makes it draw after cameras with a lower depth.
            renderCamera2D.depth = 80;
            renderCamera2D.targetDisplay = 2;
            var sceneView = Editor?.UI?.MainView;
            // Without a main view no texture is made, and the 2D camera keeps no target texture.
            if (sceneView is not null)
            {
                var sceneViewDesc = sceneView.Component.Render2DDisplay;
                // One temporary texture is shared: the main view's 2D display shows it and the 2D
                // camera renders into it.
                var _2dTexImg = RenderTexture.GetTemporary(1920, 1080);
                _2dTexImg.name = "2d render output";
                sceneViewDesc.texture = _2dTexImg;
                renderCamera2D.targetTexture = _2dTexImg;
            }
            renderCamera2D.transform.position = Vector3.zero;
            renderCamera2D.transform.rotation = Quaternion.identity;
            //相机构造成功

            //启用容器
            Init2DViewAsContainer(PeldaRelEditor.Editor.SceneRoot.Root2D);

            var stuff = new GameObject("[相机模式专用编辑器]");
            frameEditorUI = stuff.AddComponent<CameraFramesEditorBehaviour>();//加在节点上导致初始化过于靠前, 现在将此处生命周期延后, 来解决此问题, 目的是: 处理编辑器跳出游戏模式的时候, 会闪烁摄像机到游戏摄像机上的问题
        }

        /// <summary>
        /// Renders the render camera once at 1920x1080 with a 32-bit depth buffer and copies the
        /// result into a newly created Texture2D on each call.
        /// </summary>
        public Texture2D TakeSnap()
        {
            //思路是找一个大小合适的RT, 然后渲染到上面, 最后把数据在存回
            var snap = RenderTexture.GetTemporary(new RenderTextureDescriptor()
            {
                width = 1920,
                height = 1080,
                depthBufferBits = 32,
                graphicsFormat = UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm,
                dimension = UnityEngine.Rendering.TextureDimension.Tex2D,
                volumeDepth = 1,
                msaaSamples = 1,
                vrUsage = UnityEngine.VRTextureUsage.None
            });

            // The camera's own target texture is saved and put back right after the render, so its
            // normal output target is left as it was.
            var temp = renderCamera.targetTexture;
            renderCamera.targetTexture = snap;
            Program.SafeRun(renderCamera.Render, "安全运行的时候发生了错误");
            renderCamera.targetTexture = temp;

            var img = new Texture2D(snap.width, snap.height);
            // ReadPixels copies from RenderTexture.active, so snap is made active first. Apply
            // then uploads the copied pixels to the new texture.
            RenderTexture.active = snap;
            img.ReadPixels(new Rect(0, 0, snap.width, snap.height), 0, 0);
            img.Apply();

            // ReleaseTemporary hands the temporary texture back to the pool.
            RenderTexture.ReleaseTemporary(snap);
            return img;
        }

        #endregion

        #region   //内部接口
        internal void UpdateSpecifiedLocationTexture(RenderTexture renderTexture, Transform transform)
        {
            frameEditor.UpdateSpecifiedLocationTexture(renderTexture, transform);
        }

        /// <summary>
        /// Moves the editor view to the position and rotation stored in the clip's key.
        /// </summary>
        internal void FlashTo(TimelineClipCamera clip)
        {
            var frameData = clip.value;
            Editor.ViewController.ReAsignTo(frameData.position, frameData.rotation);
        }

        /// <summary>
        /// An index at or past the end falls back to the first key: with 3 keys, index 5 uses
        /// flags[0]. An empty or null list does nothing.
        /// </summary>
        internal void FlashTo(int index = 0)
        {
            if (flags != null && flags.Count > 0)
            {
                var frameData = flags[0];
                if (index < flags.Count)
                {
                    frameData = flags[index];
                }
                Editor.ViewController.ReAsignTo(frameData.position, frameData.rotation);
            }
        }
        #endregion

        #region   //公开接口

        /// <summary>
        /// Local variables here shadow the skybox fields. The render camera takes the editor
        /// camera's current skybox material, so a sky chosen through SetSkyboxModule appears in the
        /// render. Only the render camera's post-processing stays on, and OnEndRenderOutput
        /// reverses both the active states and the layers.
        /// </summary>
        public void OnBeginRenderOutput()
        {
            renderCamera.targetDisplay = 2;

            //渲染摄像机配置
            var renderCameraSkybox = renderCamera.RawComponent<Skybox>();
            var editorCameraSkybox = editorCamera.RawComponent<Skybox>();

            renderCameraSkybox.material = editorCameraSkybox.material;

            renderCamera.gameObject.SetActive(true);
            editorCamera.gameObject.SetActive(false);

            renderCamera.RawComponent<PostProcessLayer>().enabled = true;
            editorCamera.RawComponent<PostProcessLayer>().enabled = false;
        }

        public void OnEndRenderOutput()
        {
            renderCamera.gameObject.SetActive(false);
            editorCamera.gameObject.SetActive(true);

            renderCamera.RawComponent<PostProcessLayer>().enabled = false;
            editorCamera.RawComponent<PostProcessLayer>().enabled = true;
        }

        /// <summary>
        /// Replaces the key list with the flags of the first camera config file in the editor
        /// cache. If no file is found it returns before clearing, so the current keys stay. Each
        /// entry is copied field by field, and its type goes into both GenericFlag and type.
        /// </summary>
        public void ReloadCameras()
        {
            var icc = Editor.cache.GetFirst<Timeline_Camera.CameraConfigFile>();    //Instruction ar from camera config file.
            if (icc is null)
            {
                EvravelDebug.TODO("配置文件加载完毕了, 但是,未能从文件列表中获取到配置文件.");
                return;
            }
            List<Timeline_Camera.FlagsDetail> iar = icc.flags;                      //摄像机配置文件中存储的摄像机镜头组

            flags.Clear();

            foreach (var item in iar)
            {
                flags.Add(
                    new CameraFrame()
                    {
                        GenericFlag = item.type,
                        notice = item.notice,
                        position = item.position,
                        rotation = item.rotation,
                        time = item.time,
                        type = item.type,
                    });
            }
            // The timeline rebuilds its clips from the new list.
            timeline.UpdateView();
        }

        public override void UpdateModule() // cameraModule的Update
        {
            #region 获取视图
            // Unity does not render an inactive camera by itself. When the camera has a target
            // texture, it is rendered here by hand each frame so that texture stays current.
            if (!editorCamera.gameObject.activeInHierarchy)//摄像机不处于显示状态
            {
                if (editorCamera?.targetTexture)//但是绑定了本体RT, 就手动触发一次渲染.
                {
                    editorCamera.Render();
                }
            }
            #endregion

            #region //实时生成缩略图动作
            // Every 3 seconds all active clip UIs get their thumbnails redrawn. Between those
            // passes only UIs flagged isNewRenderTexture are drawn, so a new texture is filled
            // without waiting for the next pass. For example, at Time.time 10.2 with sptimer 10
            // all of them refresh and sptimer becomes 13.2.
            if (sptimer < Time.time)
            {
                foreach (var item in loadedClipUIs)
                {
                    if (item && item.gameObject.activeInHierarchy)
                    {
                        var cameraView = item.RenderTexture;
                        var clip = item.CameraClip;
                        if (cameraView != null && clip != null)
                        {
                            frameEditor.UpdateTemproryTex(cameraView, clip.value);
                        }
                        // The flag is cleared even when the texture or clip is missing, so such a
                        // UI waits for the next full pass.
                        item.isNewRenderTexture = false;
                    }
                }
                sptimer = Time.time + 3f;
            }
            else
            {
                foreach (var item in loadedClipUIs)
                {
                    if (item && item.gameObject.activeInHierarchy && item.isNewRenderTexture)
                    {
                        item.isNewRenderTexture = false;
                        var cameraView = item.RenderTexture;
                        var clip = item.CameraClip;
                        if (cameraView != null && clip != null)
                        {
                            frameEditor.UpdateTemproryTex(cameraView, clip.value);
                        }
                    }
                }
            }
            #endregion

        }

        /// <summary>
        /// Time after which the next full thumbnail pass runs. Its starting value of 0 makes the
        /// first update a full pass.
        /// </summary>
        float sptimer = 0;

        /// <summary>
        /// Casts the cursor ray at colliders. On a miss it builds a hit on the ground plane y = 0,
        /// with its distance clamped to 0.1..10, and returns whether that plane was hit. Example: a
        /// plane distance of 25 gives a point 10 units along the ray. A plane behind the ray or
        /// parallel to it gives a distance of 0 or less, which becomes 0.1.
        /// </summary>
        public bool RunHitTestByCursor(out RaycastHit hitinfo, float maxDistance = 10f)
        {
            var ray = PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay;
            var ret = Physics.Raycast(ray, out hitinfo);
            if (!ret)
            {
                Plane ground = new Plane(Vector3.up, Vector3.zero);
                ret = ground.Raycast(ray, out var distance);
                if (distance < 0.1f) distance = 0.1f;
                distance = Mathf.Min(distance, 10f);
                hitinfo = new RaycastHit()
                {
                    point = ray.GetPoint(distance),
                    distance = distance,
                    normal = Vector3.up
                };
            }
            return ret;
        }

        /// <summary>
        /// Takes this frame's RaycastAll result and removes hits whose transform is in ignores;
        /// only those exact transforms are dropped, not their children. It then returns the nearest
        /// hit left. If nothing was hit or nothing is left, it falls back to the ground plane and
        /// returns false only when the ray misses that plane as well. Holding the debug inspect key
        /// logs the hit count and each transform hit.
        /// </summary>
        public bool RunHitTestByCursorScience(out RaycastHit hitinfo, params Transform[] ignores)
        {
            hitinfo = default;
            var hits = MakeRaycastAll();

            if (hits is null || hits.Length == 0)
            {
                if (UserInputUtility.GetDown(Key.Debug_Inspect_Command))
                {
                    EvravelDebug.Tips("没检测到任何东西", "#05F");
                }
            }
            else
            {
                if (UserInputUtility.GetDown(Key.Debug_Inspect_Command))
                {
                    var sb = new System.Text.StringBuilder();
                    sb.AppendLine($"CastAll:{hits.Length}");
                    foreach (var item in hits)
                    {
                        sb.AppendLine($"\t{item.transform}");
                    }
                    EvravelDebug.Tips(sb.ToString(), "#05F");
                }
            }
            var loggedsResult = hits is not null && hits.Length > 0;

            if (!loggedsResult)
            {
                if (HitTestGround(out hitinfo))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            var allachived = new List<RaycastHit>(hits);

            if (ignores != null && ignores.Length != 0)
            {
                var iglst = new List<Transform>(ignores);
                // Hits without a transform are kept.
                allachived.RemoveAll((hit) => hit.transform != null && iglst.Contains(hit.transform));
            }

            if (allachived.Count > 0)
            {
                if (allachived.Count > 1)
                {
                    // RaycastAll gives hits in no fixed order, so they are sorted by distance and
                    // the nearest one is taken.
                    allachived.Sort((x, y) =>
                    {
                        return x.distance.CompareTo(y.distance);
                    });
                }
                hitinfo = allachived[0];
                return true;
            }

            if (HitTestGround(out hitinfo))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Frame of the last RaycastAll. Together with hits it limits MakeRaycastAll to one physics
        /// query per frame.
        /// </summary>
        int frame;
        RaycastHit[] hits;
        /// <summary>
        /// Horizontal plane through the origin, facing up; HitTestGround casts against it.
        /// </summary>
        Plane ground = new Plane(Vector3.up, Vector3.zero);
        /// <summary>
        /// Casts up to 65535 units along the cursor ray. Repeated calls within one frame return the
        /// same cached array instance.
        /// </summary>
        public RaycastHit[] MakeRaycastAll()
        {
            if (Time.frameCount != frame)
            {
                frame = Time.frameCount;
                var ray = PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay;
                hits = Physics.RaycastAll(ray, 65535f);
            }
            return hits;
        }

        /// <summary>
        /// Gives a hit on y = 0 with an upward normal when the ray meets the plane in front of its
        /// origin. Otherwise it returns default hitinfo and false.
        /// </summary>
        public bool HitTestGround(Ray ray, out RaycastHit hitinfo)
        {
            if (ground.Raycast(ray, out float dis))
            {
                hitinfo = new RaycastHit()
                {
                    distance = dis,
                    point = ray.GetPoint(dis),
                    normal = Vector3.up
                };
                return true;
            }
            else
            {
                hitinfo = default;
            }
            return false;
        }

        public bool HitTestGround(out RaycastHit hitinfo)
        {
            return HitTestGround(PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay, out hitinfo);
        }

        /// <summary>
        /// First projects the point to editor-camera pixel coordinates, then the main view maps
        /// those texel coordinates to screen space over the editor view.
        /// </summary>
        public Vector2 WorldSpaceLocationToScreenPoint(Vector3 worldPosition)
        {
            var texelLocation = (Vector2)EditorCamera.WorldToScreenPoint(worldPosition);
            return Editor.UI.MainView.Component.TexelPointToScreenPointOverTheEditorView(texelLocation);
        }

        /// <summary>
        /// Starts from the camera's forward ray and, when the scene view displayer exists, replaces
        /// it with a ray through the pointer's texel position. An exception is logged and leaves
        /// the forward ray, which is then cached for the rest of the frame.
        /// </summary>
        Ray GetScreenViewRectSpacePointerRay()
        {
            if (Time.frameCount != GenRayFrameCount)
            {
                var efRay = new Ray(editorCamera.transform.position, editorCamera.transform.forward);
                try
                {
                    if (PeldaRelEditor.Editor?.UI?.MainView?.Component?.SceneViewDisplayer)
                    {
                        var mpos = ViewPortPointerLocation();
                        efRay = editorCamera.ScreenPointToRay(mpos);
                    }
                }
                catch
                {
                    EvravelDebug.LogError("Compute Ray cast failure");
                }
                efRayCache = efRay;
                GenRayFrameCount = Time.frameCount;
            }
            Debug_Ray(efRayCache);
            return efRayCache;
        }
        public Vector3 ViewPortPointerLocation()
        {
            return get_caret_location_from_render_area_2();
        }
        /// <summary>
        /// Turns the cursor into pixel coordinates of the scene view texture. It adds the pivot
        /// times the rect size to the offset from GetCursorOffset, then scales by texture size over
        /// rect size. Example: pivot (0.5, 0.5) in an 800x450 rect showing a 1920x1080 texture
        /// turns an offset of (0, 0) into (400, 225), then × 2.4 into (960, 540).
        /// </summary>
        Vector3 get_caret_location_from_render_area_2()
        {
            var mview = PeldaRelEditor.Editor?.UI?.MainView?.Component?.SceneViewDisplayer;
            // Without the view, or when pointerStay is false or the conversion throws, the raw
            // mouse position is returned instead.
            if (mview && VisionMaskGraphic3D.pointerStay)
            {
                Vector2 worldResult = Vector2.zero;
                try
                {
                    var rt = mview.rectTransform.pivot;
                    rt.x *= mview.rectTransform.rect.width;
                    rt.y *= mview.rectTransform.rect.height;

                    worldResult = (VisionRectTransformTool.GetCursorOffset(mview.rectTransform) + rt);

                    var _cviewSize = new Vector2(mview.texture.width, mview.texture.height);
                    worldResult.x *= (_cviewSize.x / mview.rectTransform.rect.width);
                    worldResult.y *= (_cviewSize.y / mview.rectTransform.rect.height);

                    return worldResult;
                }
                catch (Exception e)
                {
                    Program.HandleException(e);
                }
            }

            return UserInputUtility.MousePosition;
        }

        /// <summary>
        /// Maps Input.mousePosition into the view's texture pixels using the canvas scale. It takes
        /// the mouse relative to the screen centre, subtracts the view's offset from the canvas,
        /// adds half the image size, then scales by texture size over image size.
        /// </summary>
        Vector3 get_caret_location_from_render_area_1()
        {
            var mview = PeldaRelEditor.Editor?.UI?.MainView?.Component?.SceneViewDisplayer;
            var mpos = Input.mousePosition;
            if (mview)
            {
                Vector2 surface = new Vector2(mview.texture.width, mview.texture.height);
                Canvas mainCanvas = mview.canvas;
                Vector2 ap2surface = mview.transform.position - mainCanvas.transform.position;
                Vector2 imgSize = mview.rectTransform.rect.size;
                var scale = mainCanvas.transform.localScale.x;
                Vector2 screenSize = new Vector2(Screen.width, Screen.height) / scale;
                Vector2 localPoint = ((Vector2)mpos - screenSize * 0.5f) / scale - ap2surface + 0.5f * imgSize;
                return new Vector2(localPoint.x * surface.x / imgSize.x, localPoint.y * surface.y / imgSize.y);
            }
            return mpos;
        }

        private static void Debug_Ray(Ray ray)
        {
        }

        public void PushTimeline()
        {
            timeline.UpdateView();
        }

        /// <summary>
        /// Adds the key only if the list does not already contain it. The timeline is rebuilt even
        /// when nothing was added.
        /// </summary>
        public void Add(CameraFrame clip)
        {
            EvravelDebug.LogError("add camera clip");
            if (!flags.Contains(clip))
            {
                flags.Add(clip);
            }
            timeline.UpdateView();
        }

        /// <summary>
        /// Removes the clip's key from the list and rebuilds the timeline. A key that is not in the
        /// list only causes the rebuild.
        /// </summary>
        public void Delete(TimelineClipCamera cameraClip)
        {
            var camera = cameraClip.value;
            if (flags.Contains(camera))
            {
                flags.Remove(camera);
            }
            timeline.UpdateView();
        }

        /// <summary>
        /// A UI is registered at most once. Destroyed UIs stay in the list and are skipped by
        /// UpdateModule.
        /// </summary>
        public void Register(TimelineCameraClipUI clipui)
        {
            if (!loadedClipUIs.Contains(clipui))
            {
                loadedClipUIs.Add(clipui);
            }
        }

        /// <summary>
        /// Gives the capture both output cameras: the 3D render camera at DeepIndex 0 and the 2D
        /// overlay at 1.
        /// </summary>
        public void SetupRenderer(VisionVideoCapturePro capture)
        {
            capture.SetCameras(new RendererCamera[]
            {
                new RendererCamera()
                {
                    camera = renderCamera, DeepIndex = 0, Name = "Main"
                },
                new RendererCamera()
                {
                     camera = renderCamera2D, DeepIndex = 1, Name = "Main2D"
                },
            });
        }

        /// <summary>
        /// Applies the material to the scene's RenderSettings and to the editor camera's skybox,
        /// then renders once so the change shows. It stores the file, name and thumbnail in the
        /// cached sky.json config, flushes it and passes the config to the skybox module.
        /// </summary>
        public void SetSkyboxModule(Material skyboxMaiterl, string localFile, string name, string thumbUrl)
        {
            RenderSettings.skybox = skyboxMaiterl;
            var sky = editorCamera.RawComponent<Skybox>();
            sky.gameObject.SetActive(true);
            sky.material = skyboxMaiterl;
            editorCamera.Render();

            var config = PeldaRelEditor.Editor.cache.GetOrCreate<SkyboxConf>("sky.json");
            config.AsignSkyData(localFile, name, thumbUrl);
            config.Flush(null);
            Editor.SkyboxModule.Touch(config);
        }

        /// <summary>
        /// Loads the clip UI prefab on the first request and reuses it afterwards.
        /// </summary>
        public EditorUI.TimelineClipUI GetTimelineUIPrefab()
        {
            if (uiPrefab == null)
            {
                uiPrefab = ResMgr.Load<TimelineCameraClipUI>();
            }
            return uiPrefab;
        }

        #endregion

        #region   //私有接口
        private void InitRenderCameraModule()
        {

        }

        private void InitCameraModule()//在面板初始化的时候初始化摄像机系统, 依次为编辑器选项创建摄像机
        {
            editorCamera = CreateAnCamera("[编辑器相机]");
            editorCamera.farClipPlane = 2000;
            editorCamera.nearClipPlane = 0.01f;
            var sceneView = PeldaRelEditor.Editor?.UI?.MainView;
            // Without a main view the editor camera is still created, but it is not handed to the
            // scene view.
            if (sceneView is not null)
            {
                sceneView.Component.setCustomEditorCamera(editorCamera);
            }

            editorCameraSkybox = editorCamera.RawComponent<Skybox>();
            editorCameraSkybox.material = defaultSkybox;
            //创建后处理
            var postProcessLayer = editorCamera.gameObject.AddComponent<PostProcessLayer>();
            EvravelDebug.TODO("由于各种原因,layerCtrl没有正确的读取到此资源, 导致发布之后内容出现无法假造导致的异常.");
            var postProcessResource = ResMgr.Load<PostProcessResources>("PostProcessingRes");

            if (postProcessResource)
                postProcessLayer.Init(postProcessResource);
            else
            {
                postProcessLayer.enabled = false;
                MessageBox.ShowTopMost("无法加载编辑器外框UI资源, 模块禁用", "资源加载异常");
            }
            // Same post-processing setup as the render camera in Start, but volumes are picked by
            // the editor camera's position.
            postProcessLayer.volumeTrigger = editorCamera.transform;
            postProcessLayer.volumeLayer = LayerMask.GetMask("PostProcessing");
            postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.TemporalAntialiasing;
            postProcessLayer.temporalAntialiasing = postProcessLayer.temporalAntialiasing ?? new TemporalAntialiasing();
            postProcessLayer.temporalAntialiasing.jitterSpread = 0.35f;
            postProcessLayer.temporalAntialiasing.stationaryBlending = 0.45f;
            postProcessLayer.temporalAntialiasing.motionBlending = 0.85f;
            postProcessLayer.temporalAntialiasing.sharpness = 0.25f;
            postProcessLayer.stopNaNPropagation = true;
        }

        /// <summary>
        /// Adds a [2D View] object with a RectTransform stretched over the whole container (anchors
        /// 0..1, zero offsets) and a VisionEditorRoot2DView. It starts a coroutine that waits for
        /// the end of the frame and keeps the component in displayer2d.
        /// </summary>
        void Init2DViewAsContainer(Transform container)
        {

            var cv2div = new GameObject($"[2D View]");
            cv2div.transform.SetParent(container);
            var recttrs = cv2div.gameObject.AddComponent<RectTransform>();
            recttrs.localRotation = Quaternion.identity;
            recttrs.localScale = Vector3.one;
            recttrs.anchorMin = Vector2.zero;
            recttrs.anchorMax = Vector2.one;
            recttrs.offsetMax = recttrs.offsetMin = Vector2.zero;
            var displayer = cv2div.AddComponent<VisionEditorRoot2DView>();

            CoroutineProcessor.Begin(initComponentWhileWaited(displayer), "等待SceneCameraPropertiesSyncor初始化完成.");

            displayer2d = displayer;
        }

        IEnumerator initComponentWhileWaited(VisionEditorRoot2DView myComponent) // 在初始化相机实例后, 初始化组件
        {
            yield return new WaitForEndOfFrame();
            EvravelDebug.Tips("这是2.0之前的方案, 工作内容参考VisionEditorRoot2DView的注释");
        }

        /// <summary>
        /// Each camera starts as a child of traceRoot at its local origin, with identity rotation,
        /// unit scale and a skybox clear. Callers change the parent and settings afterwards.
        /// </summary>
        private Camera CreateAnCamera(string name)
        {
            var newCamera = new GameObject(name);
            newCamera.transform.SetParent(traceRoot.transform);
            newCamera.transform.localRotation = Quaternion.identity;
            newCamera.transform.localScale = Vector3.one;
            newCamera.transform.localPosition = Vector3.zero;
            var ret = newCamera.AddComponent<Camera>();
            ret.clearFlags = CameraClearFlags.Skybox;
            return ret;
        }

        #endregion
    }
    //未使用的
    public abstract class CameraSport
    {
        protected abstract float getTime(float input);
        protected abstract CameraFrame getSimulateTransform(float input);
    }
    //未使用的
    public class CameraSportFlush : CameraSport
    {
        float[] times;
        CameraFrame[] frames;
        float[] weights;

        public CameraSportFlush(float start, CameraFrame startFrame, float end, CameraFrame endFrame)
        {
            times = new float[] { start, end };
            frames = new CameraFrame[] { startFrame, endFrame };
            weights = new float[] { 1, 1 };
        }

        /// <summary>
        /// Uses the first pair of times that contains input, or the last pair if none does, and
        /// returns the time since that pair's start clamped to its length. A zero-length pair
        /// returns the offset unclamped. Example: with times {2, 6}, input 9 gives 7, clamped to 4;
        /// input 1 gives -1, clamped to 0.
        /// </summary>
        protected override float getTime(float input)
        {
            float start = 0;
            float end = 0;
            for (int i = 0; i < times.Length - 1; i++)
            {
                start = times[i];
                end = times[i + 1];
                if (start <= input && input <= end) break;
            }
            var durationTime = end - start;
            var aheadTime = input - start;
            if (durationTime is 0) return aheadTime;
            return Mathf.Clamp(aheadTime, 0f, durationTime);
        }
        protected override CameraFrame getSimulateTransform(float input)
        {
            var time = getTime(input);
            return frames[0];
        }
    }
}

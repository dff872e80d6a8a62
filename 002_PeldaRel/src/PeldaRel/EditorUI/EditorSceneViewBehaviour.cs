/*
 * Renders the editor camera into a RenderTexture sized either to a fixed 16:9 aspect fitted to the
 * container or to a preset resolution, and shows it in a RawImage placed inside the container.
 * Child images and a canvas are layered on top of that image for 2D output and for game UI.
 * EditorSceneView creates the behaviour and calls Init, which builds the display hierarchy; after
 * that, Update drives everything. A container resize or a settings change raises two flags. The
 * displayer rect is refitted on the next frame, while the texture is reallocated only once
 * lockTimer has passed. The last allocated pixel size is kept so that points in texture pixels can
 * be mapped to canvas positions.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using TriLibCore.Mappers;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.CommonProperties;
using PeldaRel.UI.EditorUI;
using Object = UnityEngine.Object;

namespace PeldaRel.EditorUI {
    /// <summary>
    /// 编辑器窗口组件行为
    /// </summary>
    /// <remarks>
    /// 该组件的主要工作是以特定的图像比例，使用计算机视图来渲染画面(而不是整个容器)。这个组件最终会将画面渲染到<see cref="UIContainer"/>之上\
    /// ，这是一个UI转场容器。
    /// </remarks>
    class EditorSceneViewBehaviour : Interactable {
        /// <summary>
        /// 设置渲染分辨率
        /// </summary>
        private Vector2Int settingResolution = new Vector2Int(1200, 675);
        /// <summary>
        /// 使用容器的大小作为自动渲染分辨率
        /// </summary>
        private bool usingGraphicSize = true;

        /// <summary>
        /// Chosen preset, set only through RenderSetting and read by GetSettingSize, whose default
        /// branch handles any value not matched by a case.
        /// </summary>
        private RenderResolutionConfig m_RenderSetting;

        /// <summary>
        /// Only the default branch of GetSettingSize reads this flag. A real change goes through
        /// onSetNewGraphicConfig, so both the rect and the texture are rebuilt; assigning the
        /// current value does nothing.
        /// </summary>
        public bool UsingGraphicSize {
            get => usingGraphicSize;
            set {
                if (value != usingGraphicSize) {
                    usingGraphicSize = value;
                    onSetNewGraphicConfig();
                }
            }
        }

        private RawImage imgDisplayer;
        /// <summary>
        /// 画面显示组件
        /// </summary>
        public RawImage SceneViewDisplayer => imgDisplayer;


        private RawImage rnd2dImage;


        private RawImage uiImage;
        /// <summary>
        /// UI叠加在画面的顶部
        /// </summary>
        public RawImage SceneViewUIDisplay => uiImage;

        /// <summary>
        /// 图像输出
        /// </summary>
        public RawImage Render2DDisplay => rnd2dImage;

        private RectTransform uiContainer;
        /// <summary>
        /// UI转场容器
        /// </summary>
        public RectTransform ViewPortUIContainer => uiContainer;

        /// <summary>
        /// 场景摄像机的图像输出管理
        /// </summary>
        private RenderTexture mrt;     

        /// <summary>
        /// 渲染分辨率设置
        /// </summary>
        public RenderResolutionConfig RenderSetting {
            // Write-only and, unlike a resize, it does not move lockTimer. The texture is
            // therefore rebuilt on the next Update unless a lock from a recent resize is still
            // pending.
            set {
                m_RenderSetting = value;

                updateRenderTex = true;
                needsUpdateRenderTexture = true;
            }
        }

        
        /// <summary>
        /// UI层的画布
        /// </summary>
        Canvas uiContainer_Canvas;

        /// <summary>
        /// Hash of the last seen container size, compared every frame to detect resizes.
        /// </summary>
        private long presetContainerHash;

        /// <summary>
        /// Hash of the last allocated texture size; privateUpdateTempTexture skips allocation when
        /// the requested size hashes the same.
        /// </summary>
        private long presetRenderSizeHash;

        /// <summary>
        /// Set when the displayer rect must be refitted; cleared by UpdateViewPortSize.
        /// </summary>
        private bool needsUpdateRenderTexture;

        /// <summary>
        /// Set when the texture may need reallocating; cleared by tryUpdateNewRenderTexture, which
        /// only runs after lockTimer.
        /// </summary>
        private bool updateRenderTex;

        /// <summary>
        /// Pixel size of the current texture; it stays zero until the first allocation, which the
        /// point conversion treats as not yet sized.
        /// </summary>
        private Vector2 lastRenderSize;

        /// <summary>
        /// Time before which texture reallocation is held back. Each resize pushes it 0.25 s ahead,
        /// so continuous dragging delays allocation until the size stops changing.
        /// </summary>
        private float lockTimer = 0f;

        /// <summary>
        /// Parent canvas, looked up lazily on the first point conversion.
        /// </summary>
        private Canvas uiCanvas;

        /// <summary>
        /// A resize first raises both flags, so the rect is refitted in the same frame while the
        /// texture waits for the lock. On the first frame the stored hash is still zero, so any
        /// nonzero hash counts as a change.
        /// </summary>
        private void Update() {
            Vector2 containerSize = Rect.rect.size;
            long hash = MixHashUtil.MixHash(containerSize.x, containerSize.y);
            if (hash != presetContainerHash) {
                presetContainerHash = hash;
                onSetNewGraphicConfig();
            }

            if (needsUpdateRenderTexture) {
                UpdateViewPortSize();
            }

            if (updateRenderTex && Time.time > lockTimer) {
                tryUpdateNewRenderTexture();
            }
        }

        /// <summary>
        /// Binds only when a texture already exists. privateUpdateTempTexture rebinds just the
        /// editor's EditorCamera, so a camera given here must be passed again after a reallocation
        /// to draw into the new texture.
        /// </summary>
        public void setCustomEditorCamera(Camera custom) {
            if (mrt && custom) {
                custom.targetTexture = mrt;
            }
        }

        /// <summary>
        /// Same as setCustomEditorCamera, but for the 2D render camera; both then target the one
        /// shared texture.
        /// </summary>
        public void setCustomRender2DCamera(Camera cam) {
            if (mrt && cam) {
                cam.targetTexture = mrt;
            }
        }

        /// <summary>
        /// 初始化组件
        /// </summary>
        internal void Init() {
            // The displayer holds the camera texture; everything created after it is parented to
            // it, so it follows the displayer's size and position.
            imgDisplayer = CreateImage("[DisplayBlock]", transform);
            EvravelDebug.Tips("注册VisionMaskGraphic3D之后,场景内部可以使用其检测指针是否再显示画面上");
            imgDisplayer.gameObject.AddComponent<VisionMaskGraphic3D>();

            // Both overlays stretch over the whole displayer; uiImage is created later as a
            // sibling, so it draws above rnd2dImage.
            rnd2dImage = CreateUIImage("2D render out", imgDisplayer.transform);
            uiImage = CreateUIImage("UI Image", imgDisplayer.transform);


            // 该容器用于承载来自游戏的UI,游戏的UI将在摄像机输出内容之上，基于UI组件将这部分画面转移至
            RawImage transitionContainer = CreateUIImage("[Editor View UI]", imgDisplayer.transform); // 转场容器
            // Only the RawImage component is destroyed; its GameObject and RectTransform stay and
            // become a Canvas with raycasting, a 2D mask clipping to the view, and a scaler.
            // Destroy takes effect at the end of the frame, so adding components to the same
            // object right after is allowed.
            uiContainer = transitionContainer.rectTransform;
            Object.Destroy(transitionContainer);

            uiContainer_Canvas = transitionContainer.gameObject.AddComponent<Canvas>();
            transitionContainer.gameObject.AddComponent<GraphicRaycaster>();
            transitionContainer.gameObject.AddComponent<RectMask2D>(); // 限制范围在视图内部
            transitionContainer.gameObject.AddComponent<CanvasScaler>();
        }

        /// <summary>
        /// 创建一个与根容器大小相等的<see cref="RawImage"/>组件
        /// </summary>
        /// <returns></returns>
        private RawImage CreateUIImage(string name, Transform parent) {
            // Anchors span the parent with zero offsets and a bottom-left pivot, so the image
            // matches the parent rect at any size.
            RawImage image = CreateImage(name, parent);
            RectTransform rt = image.rectTransform;
            rt.anchorMin = rt.pivot = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMax = rt.offsetMin = Vector2.zero;
            return image;
        }

        /// <summary>
        /// Maps a point in render-texture pixels to a position relative to the parent canvas. When
        /// the displayer size differs from the texture size, the point is scaled first: a 1200x675
        /// texture shown at 600x337.5 turns (100, 50) into (50, 25). The offset is then added.
        /// </summary>
        public Vector2 TexelPointToScreenPointOverTheEditorView(Vector2 relSpaceLocation) {
            // 因为显示出来的画面有一部分的重复部分(套壳)可以用的给编辑器系统
            if (lastRenderSize.x != 0 && lastRenderSize.y != 0) { // 如果为0，则应该是刚刚初始化
                Vector2 displayerSize = SceneViewDisplayer.rectTransform.rect.size;
                if (displayerSize.x != lastRenderSize.x || displayerSize.y != lastRenderSize.y) {
                    // 大小不一样 需要进行缩放
                    relSpaceLocation.x = displayerSize.x / lastRenderSize.x * relSpaceLocation.x;
                    relSpaceLocation.y = displayerSize.y / lastRenderSize.y * relSpaceLocation.y;
                }
            }

            // Requires a Canvas among the parents; uiCanvas is dereferenced right after.
            if (uiCanvas == null) {
                uiCanvas = GetComponentInParent<Canvas>();
            }

            RectTransform localSpace = SceneViewDisplayer.rectTransform;
            RectTransform uiCanvaSpace = uiCanvas.transform as RectTransform;
            // The offset adds the canvas half-size, subtracts the displayer's pivot offset so the
            // displayer's lower-left corner is used, and adds the distance between the two
            // transforms.
            Vector2 worldSpaceOffset = localSpace.position - uiCanvaSpace.position;
            Vector2 posOffset = new Vector2(
                uiCanvaSpace.rect.width * 0.5f - localSpace.rect.width * localSpace.pivot.x,
                uiCanvaSpace.rect.height * 0.5f - localSpace.rect.height * localSpace.pivot.y);
            posOffset += worldSpaceOffset;
            return relSpaceLocation + posOffset;
        }

        /// <summary>
        /// 尝试更新摄像机输出
        /// </summary>
        private void tryUpdateNewRenderTexture() {
            // The flag is cleared before the size check, so a request for an unchanged size simply
            // ends here.
            updateRenderTex = false;
            Vector2Int pixelSize = GetSettingSize();
            if (mrt != null && mrt.width == pixelSize.x && mrt.height == pixelSize.y) {
                return; // 不用进行重新渲染图像的分配
            }

            // privateUpdateTempTexture checks the size hash again before allocating.
            privateUpdateTempTexture(pixelSize);
        }
        
        /// <summary>
        /// 根据画幅裁剪后的结果来匹配计算机视图外部的容器大小
        /// </summary>
        private void UpdateViewPortSize() {
            // Fits the displayer to the render aspect inside its parent; the texture size only
            // supplies the ratio.
            needsUpdateRenderTexture = false;
            Vector2Int pixelSize = GetSettingSize();
            Vector2 pixelSizeVector = pixelSize;
            Vector2 containerSize = Rect.rect.size;
            // First the render size is clamped under the container size.
            Vector2 resultSize = pixelSizeVector.ClampSizeUnder(containerSize);

            RectTransform displayRt = SceneViewDisplayer.rectTransform;
            displayRt.anchoredPosition = Vector2.zero;
            // Scaling by 2048 keeps the ratio of the truncated size. The result is then clamped
            // under the parent's size to give the displayer's sizeDelta.
            Vector2 requiredSize = new Vector2((int)resultSize.x, (int)resultSize.y) * 2048; // 用作裁剪过程
            Vector2 fatherSize = (displayRt.transform.parent as RectTransform).rect.size;
            Vector2 realSize = requiredSize.ClampSizeUnder(fatherSize);
            displayRt.sizeDelta = realSize;
        }

        /// <summary>
        /// 更新摄像机的输出
        /// </summary>
        /// <param name="preffer"></param>
        private void privateUpdateTempTexture(Vector2Int preffer) {
            // 此处有额外的判定，以防止不确定的重新计算，导致长度位数溢出
            long hash = MixHashUtil.MixHash(preffer.x, preffer.y);
            // Allocation is skipped whenever the hash matches the last allocated size, even if the
            // caller saw mrt missing or differently sized.
            if (hash == presetRenderSizeHash) {
                return; // 相同的分辨率大小专递 无需进行重新计算
            }
            presetRenderSizeHash = hash;

            if (mrt) {
                // The old texture came from GetTemporary, so it goes back to the pool before a new
                // one is taken.
                RenderTexture.ReleaseTemporary(mrt);
            }

            EvravelDebug.Tips($"重新生成了渲染图像");
            mrt = CreateTempCameraRenderTexture(preffer.x, preffer.y);
            mrt.name = "CameraView Template";
            // The editor or its camera may not exist yet; then only the displayer receives the
            // texture.
            Camera editorCamera = PeldaRelEditor.Editor?.EditorCamera;
            if (editorCamera) {
                editorCamera.targetTexture = mrt;
            }
            imgDisplayer.texture = mrt;
            // Recorded for TexelPointToScreenPointOverTheEditorView's scaling.
            lastRenderSize = preffer;
        }

        /// <summary>
        /// 在设置了新的渲染图像之后调用
        /// </summary>
        void onSetNewGraphicConfig() {
            // Each call pushes the texture lock 0.25 s ahead, while the rect refit stays
            // immediate.
            lockTimer = Time.time + 0.25f;

            needsUpdateRenderTexture = true;
            updateRenderTex = true;
        }

        /// <summary>
        /// 返回渲染视图的分辨率
        /// </summary>
        /// <returns></returns>
        private Vector2Int GetSettingSize() {
            // Auto fits the settingResolution aspect (1200:675, 16:9) inside the container. The
            // default branch does the same only while UsingGraphicSize is true and otherwise
            // returns 1200x675. The other presets return fixed 16:9 sizes.
            switch (m_RenderSetting) {
                default:
                    if (UsingGraphicSize) {
                        Vector2Int setting = settingResolution;
                        Vector2 displayerSize = Rect.rect.size;
                        // The aspects are compared by cross-multiplying, which needs no division.
                        // For example, a 1000x400 container gives 1000*675 = 675000 > 400*1200 =
                        // 480000, so it is too wide; x becomes 400*1200/675 ≈ 711, giving 711x400.
                        if (displayerSize.x * setting.y != displayerSize.y * setting.x) {
                            if (displayerSize.x * setting.y > displayerSize.y * setting.x) {
                                displayerSize.x = displayerSize.y * setting.x / setting.y;
                            } else {
                                displayerSize.y = displayerSize.x * setting.y / setting.x;
                            }
                        }

                        // Truncates to whole pixels; a zero-sized container passes the equality
                        // test and yields 0x0.
                        return new Vector2Int((int)displayerSize.x, (int)displayerSize.y);
                    }
                    return settingResolution;
                // Same fitting as the default branch, regardless of UsingGraphicSize.
                case RenderResolutionConfig.Auto: {
                        Vector2Int setting = settingResolution;
                        Vector2 displayerSize = Rect.rect.size;
                        if (displayerSize.x * setting.y != displayerSize.y * setting.x) {
                            if (displayerSize.x * setting.y > displayerSize.y * setting.x) {
                                displayerSize.x = displayerSize.y * setting.x / setting.y;
                            } else {
                                displayerSize.y = displayerSize.x * setting.y / setting.x;
                            }
                        }

                        return new Vector2Int((int)displayerSize.x, (int)displayerSize.y);
                    }
                case RenderResolutionConfig.P450:
                    return new Vector2Int(800, 450);
                case RenderResolutionConfig.P720:
                    return new Vector2Int(1280, 720);
                case RenderResolutionConfig.P1080:
                    return new Vector2Int(1920, 1080);
                case RenderResolutionConfig.P2_5K:
                    return new Vector2Int(2560, 1440);
                case RenderResolutionConfig.P4K:
                    return new Vector2Int(3840, 2160);
            }
        }

        /// <summary>
        /// 创建一个<see cref="RawImage"/>。对于这个方法的目的是将该组件的所有成员都初始化好，使用一致的风格
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private RawImage CreateImage(string name, Transform parent) {
            // The object is parented first and then reset to unit scale, zero position and
            // identity rotation, so only the parent's transform places it.
            GameObject go = new GameObject(name); // 创建一个新的GameObject
            go.transform.SetParent(parent);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            RectTransform rt = EvravelHelper.RawComponent<RectTransform>(go);
            rt.localRotation = Quaternion.identity;
            rt.SetAsDefaultValue();
            return go.AddComponent<RawImage>(); // 并将其挂载到当前Transform
        }

        /// <summary>
        /// 创建用于计算机图像输出的<see cref="RenderTexture"/>
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        internal static RenderTexture CreateTempCameraRenderTexture(int width, int height) {
            // width、height：分别设置渲染大小，
            // 32：设置深度位数（影响隐藏面消除），
            // RenderTextureFormat.ARGBFloat：设置格式，
            // 8：多重采样抗锯齿。
            // 动态获取一个渲染贴图,开启32的深度的图
            RenderTexture renderTexture = RenderTexture.GetTemporary(width, height, 32, RenderTextureFormat.ARGBFloat,
                RenderTextureReadWrite.sRGB, 8, RenderTextureMemoryless.MSAA, VRTextureUsage.None, false);
            // The texture is point-filtered and has no mips, so sampling does not blend between
            // texels.
            renderTexture.dimension = UnityEngine.Rendering.TextureDimension.Tex2D;
            renderTexture.isPowerOfTwo = false;
            renderTexture.useMipMap = false;
            renderTexture.autoGenerateMips = false;
            renderTexture.useDynamicScale = false;
            renderTexture.anisoLevel = 0;
            renderTexture.filterMode = FilterMode.Point;
            return renderTexture;
        }
    }

    /// <summary>
    /// 表示一个用于编辑的视图内容
    /// </summary>
    /// <remarks>
    /// 该类将创建<see cref="EditorSceneViewBehaviour"/>
    /// </remarks>
    public class EditorSceneView : UGUILayout {
        /// <summary>
        /// Assigned in CreateElements; null until the layout's elements are built.
        /// </summary>
        internal EditorSceneViewBehaviour Component { get; private set; }

        /// <summary>
        /// Padding and the named background colour are the layout's only options.
        /// </summary>
        public EditorSceneView() : base("[Editor Camera View]", GetCustomOptions()) { }

        private static UGUILayoutOption[] GetCustomOptions() {
            return new[] { UGUILayoutOptions.Padding(15, 15, 15, 56),
                UGUILayoutOptions.Background(ResMgr.GenericColors["场景视图背景色"])
            };
        }

        protected override IEnumerator CreateElements() {
            // The behaviour is created and used as Element. The view then registers itself as the
            // editor's main view, and Init builds the display children before the coroutine yields
            // once.
            Element = Component = CreateBlankInstance<EditorSceneViewBehaviour>();
            PeldaRelEditor.Editor.UI.MainView = this;
            UpdateGUIOptions();
            Component.Init();

            yield return null;
        }
    }
}

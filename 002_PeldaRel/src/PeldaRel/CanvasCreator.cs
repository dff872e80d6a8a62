/*
 * Handles canvas layers in the editor. CanvasCreator spawns a new canvas container from a prefab.
 * CanvasDeployer moves and scales that canvas under the cursor until a click places it.
 * CanvasEditorModule runs the in-canvas editing session. Active and Deactive are paired: Active
 * stores the canvas, shows its mosaic background, hides its outline, blocks scene selection and
 * view tools and frames the camera on it; Deactive undoes these before clearing the canvas. The
 * module also keeps a registry of layers that Find searches by guid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PeldaRel.Module.Core;

namespace PeldaRel
{
    using PeldaRel.EditorUI;
    using static PeldaRelEditor;
    using static PeldaRel.CanvasEditorModule;

    public class CanvasCreator
    {
        /// <summary>
        /// create target container GameObject and add CanvasLayerBehaviour component.
        /// </summary>
        /// <returns></returns>
        public CanvasLayerBehaviour CreateInstance()
        {
            // The prefab is loaded on each call, and the copy is parented under
            // Editor.SceneRoot.DynamicRoot before its CanvasLayerBehaviour is returned.
            var gobj = GameObject.Instantiate(ResMgr.Load<GameObject>("Data/CanvasLayerEmpty"),
                                           Editor.SceneRoot.DynamicRoot);
            gobj.name = "新建画布";              
            return gobj.RawComponent<CanvasLayerBehaviour>();
        }
    }

    /// <summary>
    /// Carries `target` under the cursor until it is placed. Set target before activating the
    /// module, because onActived reads it to disable colliders and UpdateModule switches the module
    /// off once it is empty.
    /// </summary>
    public class CanvasDeployer :PeldaRel.Module.Core.EditorModule
    {

        ICanvasLayer activeSource { get { return target; } }

        internal ICanvasLayer target;


        /// <summary>
        /// Wheel input builds up in scalemonitor, and each full scaleThreshold (0.5) of it
        /// multiplies or divides scalebase by scalerStep (1.15). scalebase is both the target
        /// uniform scale and the distance the canvas is pushed off the hit surface.
        /// </summary>
        const float scalerStep = 1.15f;
        float scaleThreshold = 0.5f ;
        float scalebase = 1;
        float scalemonitor = 0;

        /// <summary>
        /// When true, placement ends when button 0 goes up or is no longer held, instead of on a
        /// click.
        /// </summary>
        bool listenMouseRelease = false;

        public override void UpdateModule()
        {
            // With no target left there is nothing to place, so the module turns itself off.
            if(!activeSource)
            {
                SetModuleActive(false);
                return;
            }
            // While pointerStay is false the whole frame is skipped, including the mode toggle,
            // the click check and scaling.
            if(!VisionMaskGraphic3D.pointerStay)
            {
                return;
            }

            var transform = activeSource.transform;

            //try adjust transform 
            if (VisionMaskGraphic3D.pointerStay)
            {
                // Only a cursor raycast that hits something moves the target; on a miss it keeps
                // its last pose.
                if (Editor.CameraModule.RunHitTestByCursorScience(out RaycastHit result))
                {
                    switch (activeKeyword)
                    {
                        case PlaceKeyword.Normal:
                            RaycastPlaceMag(transform, result);
                            break;
                        case PlaceKeyword.Stand:
                            RaycastPlaceStand(transform, result);
                            break;
                    }
                }
            }


            // The right button flips between the two placement modes; the new mode is used from
            // the next frame's raycast.
            if (UserInputUtility.GetDown(1))
            {
                switch (activeKeyword)
                {
                    case PlaceKeyword.Normal:
                        activeKeyword = PlaceKeyword.Stand;
                        break;
                    case PlaceKeyword.Stand:
                        activeKeyword = PlaceKeyword.Normal;
                        break;
                }
                Debug.Log("active keyword chagned.");
            }

            // Placement runs before this check, so the pose committed on the click frame is the
            // one just computed. Returning here also skips this frame's scale update.
            if (CanDeplayCanvasLayer())
            {
                OnReleaseSource();
                return;
            }
            // Example: a wheel reading of -1.2 adds 1.2, so the first loop runs twice (1.2 to 0.7
            // to 0.2). scalebase grows by 1.15 squared, about 1.32, and the leftover 0.2 carries
            // into later frames.
            scalemonitor -= UserInputUtility.GetMouseWheel();
            while (scalemonitor > scaleThreshold)
            {
                scalemonitor -= scaleThreshold;
                scalebase *= scalerStep;
            }
            // The mirror case divides by the same step for each 0.5 below -0.5, so equal wheel
            // movements in opposite directions cancel out.
            while (scalemonitor < -scaleThreshold)
            {
                scalemonitor += scaleThreshold;
                scalebase /= scalerStep;
            }
            // The scale eases toward the target by 32.5% of the remaining gap each frame instead
            // of jumping to it.
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * scalebase, 0.325f);
        }


        /// <summary>
        /// Normal, the starting mode, places with RaycastPlaceMag; Stand places with
        /// RaycastPlaceStand.
        /// </summary>
        PlaceKeyword activeKeyword = PlaceKeyword.Normal;
        /// <summary>
        /// Stand mode lifts the target by half the height of the combined bounds of all its child
        /// renderers, so a target centred on its bounds rests its bottom at the offset point. It
        /// keeps only the camera's yaw.
        /// </summary>
        private void RaycastPlaceStand(Transform trans, RaycastHit hitinfo)
        {
            var vcamera = Editor.CameraModule.EditorCamera;
            // place on normalz
            Vector3 normalup = Vector3.zero;
            var rends = trans.GetComponentsInChildren<Renderer>();

            // With no renderers the lift stays zero.
            if(rends.Length != 0)
            {
                var bound = rends[0].bounds;
                for(int i =1; i < rends.Length; i++)
                {
                    bound.Encapsulate(rends[i].bounds);
                }
                normalup = bound.extents.y * Vector3.up;
            }   


            // The position is pushed off the surface along the hit normal by scalebase, so larger
            // canvases stand further out.
            trans.position = hitinfo.point + hitinfo.normal * scalebase + normalup;
            trans.rotation = vcamera.transform.rotation;
            // Zeroing the x and z euler angles after copying the camera rotation leaves an upright
            // canvas that turns only around the vertical axis.
            var anglez = trans.localEulerAngles;
            anglez.z = 0;
            anglez.x = 0;
            trans.localEulerAngles = anglez;

        }
        /// <summary>
        /// Colliders are switched off first, while the layer follows the cursor. The hint names the
        /// three controls UpdateModule handles: left click places, right click switches mode, wheel
        /// scales.
        /// </summary>
        protected override void onActived()
        {
            DisableActiveSourceColliders();
            var tip = "<color=\"#FF5E04\">鼠标左键</color>:放置画布 "
                + "<color=\"#FF5E04\">鼠标右键</color>:切换放置模式 "
                + "<color=\"#FF5E04\">鼠标滚轮</color>:缩放画布";
            Editor.NavigationBar.ShowEditTip(tip, false);
        }

        protected override void onDeactived()
        {
            Editor.NavigationBar.HideEditTip();
        }

        /// <summary>
        /// Normal mode offsets the target along the hit normal by scalebase. LookAt on the hit
        /// point then turns the layer's forward axis toward the surface.
        /// </summary>
        private void RaycastPlaceMag(Transform trans, RaycastHit hitinfo)
        {
            trans.position = hitinfo.point + hitinfo.normal * scalebase;
            trans.LookAt(hitinfo.point);
        }
        /// <summary>
        /// Returns whether this frame ends placement: a click by default, or in release mode,
        /// button 0 going up or not being held.
        /// </summary>
        bool CanDeplayCanvasLayer ()
        {
            if(listenMouseRelease)
            {
                return UserInputUtility.GetUp(0) || !UserInputUtility.Get(0);
            }
            return UserInputUtility.Click ;
        }

        /// <summary>
        /// Order matters here. activeSource reads target, so target is cleared only after colliders
        /// are restored and the creation hooks have run. The hooks run only while ItemChecked is
        /// false, in the order PrecheckComponents, OnCreateNew, OnCanvasCreateFinished.
        /// </summary>
        void OnReleaseSource()
        {
            SetModuleActive(false);
            ReEnableColliders();
            if(!activeSource.ItemChecked)
            {
                activeSource.PrecheckComponents();
                activeSource.OnCreateNew();
                activeSource.OnCanvasCreateFinished();
            }
            target = null;
        }

        /// <summary>
        /// Holds the colliders that DisableActiveSourceColliders turned off, so exactly those are
        /// turned back on.
        /// </summary>
        List<Collider> milColliders = new List<Collider>();
        private void DisableActiveSourceColliders()
        {
            // The list is reset on each activation, so entries left over from an earlier target
            // are dropped.
            var colliders = activeSource.GetComponentsInChildren<Collider>();
            milColliders.Clear();
            int count = colliders.Length;
             if(count > 0)
            {
                milColliders.AddRange(colliders);
                for (int i = 0; i < count; i++)
                {
                    colliders[i].enabled = false;
                }
            }
        }
        void ReEnableColliders()
        {

            // Re-enables each remembered collider, then empties the list so a second call does
            // nothing.
            for (int i = milColliders.Count, j = 0; j < i; j++)
            {
                milColliders[j].enabled = true;
            }
            milColliders.Clear();
        }
    }
}

namespace PeldaRel
{
    using System.Linq;
    using PeldaRel.EditorUI;
    using static PeldaRelEditor;
    using static UnityEngine.RectTransform;

    /// <summary>
    /// Owns the editing session for one canvas at a time, plus the registry of canvas layers used
    /// by Find.
    /// </summary>
    public class CanvasEditorModule : PeldaRel.Module.Core.HotkeyModule
    {
        public CanvasEditorModule()
        {
            ModuleName = "画布编辑器";
            // This decision carries the module name as its reason. DisableViewController hands it
            // to ViewController to block the view tools, and EnableViewController passes null to
            // lift the block.
            lastBlockReason = new EditorDecision
            {
                value = true,
                reasions = new List<string>
                {
                    ModuleName
                }
            };
            Actived = false;
        }

        /// <summary>
        /// These UI frames are created lazily inside the viewport container. mosacBackground is
        /// looked up again each time it is toggled.
        /// </summary>
        RectTransform uiContainer;
        RectTransform selectedBox;
        RectTransform highlightedBox;
        RectTransform mosacBackground;

        UnityEngine.Vector3 positionBegin;
        UnityEngine.Vector2 sizeBegin;
        UnityEngine.Vector2 anchorPos;
        UnityEngine.Quaternion rotateBegin;
        float anglezBegin;

        /// <summary>
        /// Start and Active both load the boxes; each load creates its box only while the box is
        /// null.
        /// </summary>
        public override void Start()
        {
            LoadSelectedBox();
            LoadHighlightedBox();
        }

        public override void UpdateModule()
        {
            base.UpdateModule();
        }

        protected override void QuickExit()
        {
            base.QuickExit();
            PeldaRelEditor.Editor.ActiveEditor(Editor.SceneEditor);
        }

        private ICanvasLayer activeCanvas;

        /// <summary>
        /// True while a canvas is being edited, using ICanvasLayer's conversion to bool.
        /// </summary>
        internal bool isCanvasActiveEditing { get { return activeCanvas; } }

        public ICanvasLayer ActiveCanvas { get { return activeCanvas; } }

        /// <summary>
        /// Valid only while a canvas is active, because ActiveCanvas is null otherwise.
        /// </summary>
        public UnityEngine.Transform targetCanvas
        {
            get
            {
                return ActiveCanvas.TargetContainer;
            }
        }

        EditorDecision lastBlockReason;


        /// <summary>
        /// Begins editing `canvas`. The scene selection is cleared first, and activeCanvas is set
        /// before everything that reads it: the background, camera framing, OnBeginEdit and the
        /// outline. The canvas timeline pops up and the module is switched on last.
        /// </summary>
        public void Active(ICanvasLayer canvas)
        {
            PeldaRelEditor.Editor.Select(null);
            activeCanvas = canvas;
            PeldaRelEditor.Editor.CanvasEditor.ReTouchProperties();

            SetMosacBackgoundActive(true);

            LoadSelectedBox();
            LoadHighlightedBox();

            DisableVaeditorSelecter();
            DisableViewController();

            CameraClampToView();

            activeCanvas.Component.OnBeginEdit();

            ClearRectangle();
            BeforeEditorActived();

            DisableCanvasOutline();

            PeldaRelEditor.Editor.TimelineSystem.Popup(canvas.Timeline);

            SetModuleActive(true);
        }

        /// <summary>
        /// Creates the selection frame from its prefab on first use, hidden and reset, and attaches
        /// a CanvasSelectionBox. If no UI container exists it logs an error and leaves selectedBox
        /// null, and SetSelectedBox then reports that.
        /// </summary>
        private void LoadSelectedBox()
        {
            EvravelDebug.Tips("加载选中对象框");
            if (selectedBox == null)
            {
                if(!EnsureUIContainer())
                {
                    EvravelDebug.TipsError("无法找到合适的UI容器, 无法生成UI");
                    return;
                }
                var prefab = ResMgr.Load<RectTransform>("EditorUI/CanvasUI/SelectedBox");
                selectedBox = UnityEngine.Object.Instantiate(prefab, uiContainer);
                SetRectAsDefault(selectedBox);
                selectedBox.gameObject.AddComponent<CanvasSelectionBox>().Init();
            }
        }
        /// <summary>
        /// Same lazy creation for the hover frame, without an extra component.
        /// </summary>
        private void LoadHighlightedBox()
        {
            EvravelDebug.Tips("加载高光对象框.");
            if (highlightedBox == null)
            {
                if (!EnsureUIContainer())
                {
                    EvravelDebug.TipsError("无法找到合适的UI容器, 无法生成UI");
                    return;
                }
                var prefab = ResMgr.Load<RectTransform>("EditorUI/CanvasUI/HighlightedBox");
                highlightedBox = UnityEngine.Object.Instantiate(prefab, uiContainer);
                SetRectAsDefault(highlightedBox);
            }
        }

        /// <summary>
        /// Puts a newly created frame in its resting state: hidden, on its anchor, unrotated and at
        /// unit scale, until a Set...Box call shows it.
        /// </summary>
        private void SetRectAsDefault(RectTransform rect)
        {
            rect.gameObject.SetActive(false);
            rect.anchoredPosition = UnityEngine.Vector2.zero;
            rect.localEulerAngles = UnityEngine.Vector3.zero;
            rect.localScale = UnityEngine.Vector3.one;
        }

        /// <summary>
        /// Walks the editor UI chain, where any null link yields null, and caches the container
        /// after it is first found. Returns whether a container exists.
        /// </summary>
        private bool EnsureUIContainer()
        {
            if(!uiContainer)
            {
                uiContainer = PeldaRelEditor.Editor.UI?.MainView?.Component?.ViewPortUIContainer;
            }
            return uiContainer;
        }


        /// <summary>
        /// Runs the canvas editor's SelectionChanged through Program.SafeRun, passing an error
        /// message.
        /// </summary>
        internal void UpdateSelectedBox()
        {
            Program.SafeRun(PeldaRelEditor.Editor.CanvasEditor.SelectionChanged, "安全运行的时候发生了错误");
        }
        /// <summary>
        /// Maps the selected graphics into viewport space and frames them; null or empty input
        /// hides the frame. The factor is the container height over the height of the first
        /// graphic's parent Canvas. For example, 540 over 1080 gives 0.5, so a 200x100 graphic at
        /// (300, 0) gets a 100x50 frame at (150, 0).
        /// </summary>
        internal void SetSelectedBox(VisionGraphicBehaviour[] com)
        {
            if (selectedBox == null)
            {
                EvravelDebug.LogError("ui-选中外框为空,这是错误的");
                return;
            }
            if (com == null || com.Length == 0)
            {
                selectedBox.gameObject.SetActive(false);
                return;
            }

            var parentUIRect = ((RectTransform)com[0].transform.GetComponentInParent<Canvas>().transform);
            var scaler = uiContainer.rect.height / parentUIRect.rect.height;
            // The same factor is published as the canvas editor's UiScale.
            PeldaRelEditor.Editor.CanvasEditor.UiScale = scaler;

            var rectSize = new UnityEngine.Vector2();
            var rectLocation = new UnityEngine.Vector2();
            float zangle = 0;

            // A single graphic keeps its own rotation, while several get an unrotated box around
            // all of them.
            if (com.Length == 1)
            {
                rectSize = com[0].Rect.rect.size * scaler;
                rectLocation = com[0].Rect.anchoredPosition * scaler;
                zangle = com[0].Rect.localEulerAngles.z;
            }
            else
            {
                CalculateBounds(com, out rectLocation, out rectSize);
                rectSize *= scaler;
                rectLocation *= scaler;
            }

            selectedBox.SetSizeWithCurrentAnchors(Axis.Horizontal, rectSize.x);
            selectedBox.SetSizeWithCurrentAnchors(Axis.Vertical, rectSize.y);
            selectedBox.anchoredPosition = rectLocation;
            selectedBox.localEulerAngles = UnityEngine.Vector3.forward * zangle;
            selectedBox.gameObject.SetActive(true);
        }

        /// <summary>
        /// Axis-aligned box around every graphic's corners, in anchored-position space. The
        /// extremes start at the first graphic's position and only widen. The centre is the
        /// midpoint of the extremes and the size is their spans.
        /// </summary>
        void CalculateBounds(VisionGraphicBehaviour[] mvis, out UnityEngine.Vector2 center, out UnityEngine.Vector2 size)
        {

            float right = 0;
            float left = 0;
            float top = 0;
            float depth = 0;

            left = right = mvis[0].Rect.anchoredPosition.x;
            depth = top = mvis[0].Rect.anchoredPosition.y;


            for (int i = 0; i < mvis.Length; i++)
            {
                GrowEdge(mvis[i].Rect, ref right, ref left, ref top, ref depth);
            }
            center = new UnityEngine.Vector2(left + right, top + depth) * 0.5f;
            size = new UnityEngine.Vector2(UnityEngine.Mathf.Abs(right - left), UnityEngine.Mathf.Abs(top - depth));
        }

        /// <summary>
        /// Rotates the half size and the bottom-right offset by the rect's z angle with its sign
        /// flipped. It then passes all four corners, anchoredPosition plus or minus each offset, to
        /// GrowBounds. An unrotated 100x50 rect at (0, 0) gives corners (±50, ±25).
        /// </summary>
        void GrowEdge(RectTransform rect, ref float mr, ref float ml, ref float mt, ref float mb)
        {
            var halfsize = rect.sizeDelta * 0.5f;
            var vbottomRight = new UnityEngine.Vector2(halfsize.x, -halfsize.y);
            var euler = rect.localEulerAngles;
            euler.z *= -1;
            UnityEngine.Quaternion rotzconvert = new UnityEngine.Quaternion();
            rotzconvert.eulerAngles = euler;

            halfsize = rotzconvert * halfsize;
            vbottomRight = rotzconvert * vbottomRight;

            var p = rect.anchoredPosition + halfsize;
            GrowBounds(p, ref mr, ref ml, ref mt, ref mb);
            p = rect.anchoredPosition - halfsize;
            GrowBounds(p, ref mr, ref ml, ref mt, ref mb);
            p = rect.anchoredPosition + vbottomRight;
            GrowBounds(p, ref mr, ref ml, ref mt, ref mb);
            p = rect.anchoredPosition - vbottomRight;
            GrowBounds(p, ref mr, ref ml, ref mt, ref mb);
        }

        /// <summary>
        /// Widens any of the four extremes the point lies beyond; a point inside leaves them
        /// unchanged.
        /// </summary>
        void GrowBounds(UnityEngine.Vector2 p, ref float mr, ref float ml, ref float mt, ref float mb)
        {
            if (p.x < ml)
            {
                ml = p.x;
            }
            if (p.x > mr)
            {
                mr = p.x;
            }
            if (p.y < mb)
            {
                mb = p.y;
            }
            if (p.y > mt)
            {
                mt = p.y;
            }
        }

        /// <summary>
        /// Hover frame for the first graphic only. It is hidden for null or empty input and when
        /// that graphic is already selected, so a selected graphic shows only the selection frame.
        /// It uses the same scale rule as SetSelectedBox but does not update UiScale.
        /// </summary>
        internal void SetHightlightedBox(VisionGraphicBehaviour[] com)
        {

            if (highlightedBox == null)
            {
                EvravelDebug.LogError("ui-感应外框为空,这是错误的");
                return;
            }
            if (com == null || com.Length == 0)
            {
                highlightedBox.gameObject.SetActive(false);
                return;
            }
            var visual = com[0];
            if (visual.isSelected)
            {
                highlightedBox.gameObject.SetActive(false);
                return;
            }

            var parentUIRect = ((RectTransform)visual.transform.GetComponentInParent<Canvas>().transform);
            var scaler = uiContainer.rect.height / parentUIRect.rect.height;
            var rectSize = new UnityEngine.Vector2();
            var rectLocation = new UnityEngine.Vector2();
            rectSize = visual.Rect.rect.size * scaler;
            rectLocation = visual.Rect.anchoredPosition * scaler;
            var zangle = visual.Rect.localEulerAngles.z;
            highlightedBox.SetSizeWithCurrentAnchors(Axis.Horizontal, rectSize.x);
            highlightedBox.SetSizeWithCurrentAnchors(Axis.Vertical, rectSize.y);
            highlightedBox.anchoredPosition = rectLocation;
            highlightedBox.localEulerAngles = UnityEngine.Vector3.forward * zangle;
            highlightedBox.gameObject.SetActive(true);
        }

        /// <summary>
        /// Undoes the effects of Active. SetMosacBackgoundActive reads activeCanvas, so it must run
        /// before activeCanvas is cleared.
        /// </summary>
        public void Deactive(ICanvasLayer canvas = null)
        {
            SetModuleActive(false);

            EnableCanvasOutline();
            SetMosacBackgoundActive(false);

            activeCanvas = null;

            EnableVaeditorSelecter();
            EnableViewController();
            ClearRectangle();
            PeldaRelEditor.Editor.TimelineSystem.Popup(null);
            EvravelDebug.TipsError("请执行一些行为");
        }

        protected override void onActived()
        {

            EvravelDebug.TipsError("请执行一些行为");
        }

        /// <summary>
        /// Looks up the child named Mosac Background under the active canvas on each call, so
        /// activeCanvas must be set.
        /// </summary>
        private void SetMosacBackgoundActive(bool isActive)
        {

            mosacBackground = activeCanvas.canvas.transform.Find("Mosac Background").GetComponent<RectTransform>();
            mosacBackground.gameObject.SetActive(isActive);
        }

        private void EnableCanvasOutline()
        {
            // Does nothing when there is no active canvas or no component.
            CanvasLayerBehaviour behaviour = activeCanvas?.Component;
            if (behaviour is null)
                return;
            behaviour.SetOutlineVisible(true);
        }
        private void DisableCanvasOutline()
        {
            activeCanvas.Component.SetOutlineVisible(false);
        }

        private void BeforeEditorActived()
        {
            PeldaRelEditor.Editor.CanvasEditor.Selection.Select(null);
        }

        /* 编辑器事件区域 */

        public void RectEditBegin()
        {

        }

        public void RectEditing()
        {

        }
        public void RectEditEnd()
        {
            endEditObject();
        }

        private void endEditObject()
        {
            UnityEngine.Debug.Log("<color=red>Make an record.</color>");
        }

        private void ClearRectangle()
        {
            EvravelDebug.TipsError("取消高亮");

        }

        /// <summary>
        /// Fits the canvas height into the camera's vertical field of view: distance = (height / 2)
        /// / tan(fov / 2). For a height of 10 and a 60 degree view, tan 30° ≈ 0.577 gives about
        /// 8.66. The view target is placed that far back along the canvas's negative forward and
        /// takes its rotation, so it looks at the canvas.
        /// </summary>
        private void CameraClampToView()
        {
            float pheight = activeCanvas.Size.y;
            float tanDtA = UnityEngine.Mathf.Tan(UnityEngine.Mathf.Deg2Rad * PeldaRelEditor.Editor.CameraModule.EditorCamera.fieldOfView / 2);
            float distance = pheight * 0.5f / tanDtA;

            var toward = -activeCanvas.transform.forward;
            var vscene = ViewController.TargetTransform;
            vscene.position = toward.normalized * distance * 1f + activeCanvas.transform.position;
            vscene.rotation = activeCanvas.transform.rotation;

        }



        /// <summary>
        /// A null behaviour gives false without querying the canvas editor.
        /// </summary>
        public bool isBehaviourSelected(VisionGraphicBehaviour behaviour)
        {
            if(behaviour is null)
            {
                return false;
            }
            return PeldaRelEditor.Editor.CanvasEditor.isGraphicSelected(behaviour);
        }



        /// <summary>
        /// While a canvas is being edited, hit-test selection in the stage and scene editors is
        /// off; EnableVaeditorSelecter turns it back on.
        /// </summary>
        void DisableVaeditorSelecter()
        {
            Editor.StageEditor.AllowHitestSelect = false;
            Editor.SceneEditor.AllowHitestSelect = false;
        }

        void EnableVaeditorSelecter()
        {
            Editor.StageEditor.AllowHitestSelect = true;
            Editor.SceneEditor.AllowHitestSelect = true;

        }

        void DisableViewController()
        {
            ViewController.SetBlockViewTools(lastBlockReason);
        }
        void EnableViewController()
        {
            ViewController.SetBlockViewTools(null);
        }

        /// <summary>
        /// Searched by Find. Register and unRegister keep each layer in the list at most once.
        /// </summary>
        List<ICanvasLayer> canvases = new List<ICanvasLayer>();

        /// <summary>
        /// (仅仅决定查找的速度)。在 加载一个新的场景时应该调用此方法清除上一个场景包含的画布。
        /// </summary>
        public void Clear()
        {
            canvases = new List<ICanvasLayer>();
        }

        /// <summary>
        /// 移除 canvas .
        /// </summary>
        public void unRegister(ICanvasLayer layer)
        {
            if (canvases.Contains(layer))
            {
                canvases.Remove(layer);
            }
        }
        /// <summary>
        /// 注册 canvas, 使得可以被查找.
        /// </summary>
        public void Register(ICanvasLayer layer)
        {
            if (!canvases.Contains(layer))
            {
                canvases.Add(layer);
            }
        }

        /// <summary>
        /// Returns the first registered layer whose GameObject is active in the hierarchy and whose
        /// guid equals the given one by ordinal comparison. Returns null when nothing matches or
        /// the registry is empty.
        /// </summary>
        public ICanvasLayer Find(string guid)
        {
            ICanvasLayer layer = null;
            if (canvases != null && canvases.Count > 0)
            {
                try
                {
                    layer = canvases.Find(obj => {
                        return obj.gameObject.activeInHierarchy && string.Equals(obj.guid, guid); });
                }
                catch (InvalidOperationException)
                {
                    UnityEngine.Debug.LogWarning("find not canvas with "+guid);
                    return null;
                }
                
            }
            else
            {
                EvravelDebug.TipsError("no canvases..");
                return null;
            }
            return layer;
        }
    }
}

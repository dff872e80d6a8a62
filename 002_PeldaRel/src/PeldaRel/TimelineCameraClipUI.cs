/*
 * Timeline UI for camera keyframes. TimelineCameraClipUI is one keyframe on the track: it owns a
 * temporary render texture for its preview and shows and edits the clip's flash or roaming mode.
 * It also offers a context menu and turns a horizontal drag into a new start time, which is pushed
 * to the camera module. TimelineCameraUI is the camera track itself, with lock, visibility and
 * camera-sync toggles. Its menu creates flash or roaming keyframes at the time under the pointer,
 * using the editor camera's current pose.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using static PeldaRelEditor;

namespace PeldaRel
{
    [Alias(prefabName = "TimelineUI/CameraClipPrefab")]
    public class TimelineCameraClipUI : EditorUI.TimelineClipUI, UI.IMenuDataProvider
    {
        public override string ContentType => nameof(TimelineCameraClipUI);

        /// <summary>
        /// 是否是新创建用于提供实时渲染的 RenderTexture;
        /// </summary>
        public bool isNewRenderTexture;


        [SerializeField] private RawImage img;
        [SerializeField] private Text indexLabel;
        [SerializeField] private Dropdown flagType;
        [SerializeField] private Graphic outline;

        /// <summary>
        /// Reads Undefine when there is no clip or frame. Setting the flag writes the frame's
        /// GenericFlag and refreshes the caption and dropdown, so a clip must be assigned first.
        /// </summary>
        public CameraFlag Flag
        {
            get
            {
                if (CameraClip?.value != null)
                {
                    return CameraClip.value.GenericFlag;
                }
                return CameraFlag.Undefine;
            }
            set
            {
                CameraClip.value.GenericFlag = value;
                onFlagValueWasSet();
            }
        }

        /// <summary>
        /// CamerClip data.
        /// </summary>
        public TimelineClipCamera CameraClip { get; private set; }

        /// <summary>
        /// Current clip use RenderTexture.
        /// </summary>
        public RenderTexture RenderTexture { get; private set; }

        /// <summary>
        /// Copies the editor camera's position and rotation into the clip's frame, and does nothing
        /// when there is no camera.
        /// </summary>
        internal void SetCurrentCameraTransform()
        {
            UnityEngine.Camera camera = Editor.CameraModule.EditorCamera;
            if (camera)
            {
                CameraFrame cf = CameraClip.value;
                cf.position = camera.transform.position;
                cf.rotation = camera.transform.rotation;
            }
        }

        public override void UpdateDisplayWhileTimelineRefresh()
        {
            onSetTimelineClip();
        }
        /// <summary>
        /// Create new RendererTexture
        /// </summary>
        public override void OnInstantiate()
        {
            // The texture matches the preview image's rect in pixels, with a 32-bit depth buffer,
            // half-float ARGB, 2 MSAA samples and memoryless MSAA. It is kept in RenderTexture and
            // flagged as newly created.
            Rect rect = img.rectTransform.rect;
            var texture = RenderTexture.GetTemporary((int)rect.width, (int)rect.height, 32,
                                                  RenderTextureFormat.ARGBHalf,
                                                  RenderTextureReadWrite.Default, 2,
                                   RenderTextureMemoryless.MSAA,
                                   VRTextureUsage.None, false);
            img.texture = texture;
            RenderTexture = texture;
            isNewRenderTexture = true;
            // Option 0 is flash and option 1 is roaming, the order that changeFlagType and
            // onFlagValueWasSet rely on.
            flagType.ClearOptions();
            flagType.AddOptions(new System.Collections.Generic.List<string>(new string[] { "闪现", "漫游" }));
            flagType.onValueChanged.AddListener(changeFlagType);
            outline.gameObject.SetActive(false);
            Editor.CameraModule.Register(this);
        }

        protected override void onSetTimelineClip()
        {
            // The label is the clip index plus one, so index 0 shows as 1; the same text also
            // becomes the GameObject name.
            CameraClip = clip as TimelineClipCamera;
            name = indexLabel.text = string.Format("{0}", CameraClip.index + 1);
            onFlagValueWasSet();
        }

        protected override void ApplyNewSizeDelta()
        {

        }
        protected override void onSelectedStateChanged()
        {
            outline.gameObject.SetActive(isSelected);
        }

        /// <summary>
        /// The first entry only shows the frame time. The third entry's label names the mode the
        /// clip would switch to.
        /// </summary>
        public System.Collections.Generic.IEnumerable<UI.popupmenudata> GetMenu()
        {
            return new UI.popupmenudata[] {
                new UI.popupmenudata{txt = "时间：" + GetTimeString()},
                new UI.popupmenudata{txt = "使用当前相机位置" , action = SetCurrentCameraTransform},
                new UI.popupmenudata{txt = string.Format("转换为 ({0})", (Flag == CameraFlag.Roaming ? "闪现镜头" : "漫游镜头")) , action = SetSWFlagType},
                new UI.popupmenudata{txt ="删除当前节点", action = deleteCurrent},
            };
        }


        public override void OnSelected()
        {
            base.OnSelected();
            Editor.CameraModule.FlashTo(CameraClip);
        }
        internal void deleteCurrent()
        {
            Editor.CameraModule.Delete(CameraClip);
        }

        /// <summary>
        /// Flash becomes roaming; any other value, including Undefine, becomes flash.
        /// </summary>
        private void SetSWFlagType()
        {
            if (Flag == CameraFlag.Flash)
            {
                Flag = CameraFlag.Roaming;
            }
            else
            {
                Flag = CameraFlag.Flash;
            }
        }
        private void changeFlagType(int optionIndex)
        {
            if (optionIndex == 0)
            {
                Flag = CameraFlag.Flash;
            }
            else
            {
                Flag = CameraFlag.Roaming;
            }
        }
        /// <summary>
        /// Keeps the caption and dropdown index in step with the flag. An unknown flag changes only
        /// the caption.
        /// </summary>
        private void onFlagValueWasSet()
        {
            switch (Flag)
            {
                case CameraFlag.Flash:
                    SetCaptionsText("闪现");
                    flagType.value = 0;
                    break;
                case CameraFlag.Roaming:
                    SetCaptionsText("漫游");
                    flagType.value = 1;
                    break;
                default:
                    SetCaptionsText("未知");
                    break;
            }
        }

        private void SetCaptionsText(string txt)
        {
            flagType.captionText.text = txt;
        }

        /// <summary>
        /// Clip x position when the drag began, the base for OnDrag.
        /// </summary>
        private float anchorpx = 0;

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            anchorpx = Rect.anchoredPosition.x;
        }
        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            // Only horizontal movement counts: the new x is the start x plus the pointer's
            // horizontal distance from where it was pressed.
            float xdelta = (eventData.position - eventData.pressPosition).x;
            var position = Rect.anchoredPosition;
            position.x = xdelta + anchorpx;
            Rect.anchoredPosition = position;
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            float px = Rect.anchoredPosition.x;
            // Converts the final x to seconds. With x = 200, Pixel2Time = 0.01 and RepresentStart
            // = 3, the clip starts at 5; a negative result becomes 0. The clip is then told it was
            // edited, and the camera timeline is pushed.
            float time = px * Editor.TimelineSystem.Pixel2Time + Editor.TimelineSystem.RepresentStart;
            if (time < 0)
            {
                time = 0;
            }
            clip.StartTime = time;
            clip.OnAfterEdit();
            Editor.CameraModule.PushTimeline();
        }

        private string GetTimeString()
        {
            var time = CameraClip.value.time;
            // The "F" format uses the current culture's default number of decimals.
            var valueString = time.ToString("F");
            return valueString + " 秒";
        }
    }
}

namespace PeldaRel
{
    using PeldaRel.EditorUI;
    using PeldaRel.UI;
    using static PeldaRelEditor;
    using static PeldaRel.EditorUI.TimelineUI;

    /// <summary>
    /// Camera track. The lock, visible and sync features are built once, and their Enabled states
    /// are reread from live values each time they are requested or toggled.
    /// </summary>
    internal class TimelineCameraUI : EditorUI.TimelineUI
    {
        public const string GenericContentType = "TimelineCamera";

        KnownTimelineFeatures sync;
        KnownTimelineFeatures[] cameraFeatures;

        protected override KnownTimelineFeatures[] getTimelineFeatures()
        {
            if (cameraFeatures == null)
            {
                lockState = TimelineUI.LockableFeature;
                visible = TimelineUI.VisibleFeature;
                sync = syncCameraFeature;
                cameraFeatures = new KnownTimelineFeatures[] {
                    lockState,
                    visible,
                    sync
                };
            }
            reloadFeaturesValue();
            return cameraFeatures;
        }
        /// <summary>
        /// After any toggle the three Enabled flags are reread and pushed to the feature control,
        /// so the buttons match the real state.
        /// </summary>
        protected override void handleGenericFeatures(KnownTimelineFeatures feature)
        {
            EvravelDebug.Log("touch :" + feature.Keyword);
            switch (feature.Keyword)
            {
                case "lock":
                    Interactable = !Interactable;
                    onTimelineSetInteractable();
                    break;
                case "visible":
                    // Each press toggles the track between visible and hidden.
                    objVisible = !objVisible;
                    break;
                case "synccam":
                    var camMd = Editor.CameraModule;
                    camMd.SyncCamera = !camMd.SyncCamera;
                    break;
            }
            reloadFeaturesValue();

            featureCtrol.UpdateUI(cameraFeatures);
        }
        private void reloadFeaturesValue()
        {
            // The lock feature shows as enabled when the track is not interactable.
            lockState.Enabled = !Interactable;
            visible.Enabled = objVisible;
            sync.Enabled = Editor.CameraModule.SyncCamera;
        }



        public override System.Collections.Generic.IEnumerable<popupmenudata> GetMenu()
        {
            // The pointer time is captured when the menu opens, so nodes created from it use that
            // time rather than the time of the click.
            marktime = Player.PointerRepresentTime;

            return new popupmenudata[] {
                new popupmenudata{sortIndex = 0, sprite = null, txt = "时间： " + marktime.ToString("F")},
                new popupmenudata{action = CraeteFlushNode, sortIndex = 1, sprite = null, txt = "创建 闪现节点"},
                new popupmenudata{action = CreateRoamingNode, sortIndex = 2, sprite = null, txt = "创建 漫游节点"}
            };
        }
        /// <summary>
        /// Builds a flash frame at marktime from the editor camera's current pose and hands it to
        /// the camera module.
        /// </summary>
        private void CraeteFlushNode()
        {
            UnityEngine.Camera sceneSpectator = Editor.CameraModule.EditorCamera;
            CameraFrame cameraframe = new CameraFrame()
            {
                time = marktime,
                type = CameraFlag.Flash,
                notice = "闪现节点",
                position = sceneSpectator.transform.position,
                rotation = sceneSpectator.transform.rotation
            };
            Editor.CameraModule.Add(cameraframe);
        }
        /// <summary>
        /// Same as CraeteFlushNode, but the frame is a roaming node.
        /// </summary>
        private void CreateRoamingNode()
        {
            UnityEngine.Camera sceneSpectator = Editor.CameraModule.EditorCamera;
            CameraFrame cameraframe = new CameraFrame()
            {
                time = marktime,
                type = CameraFlag.Roaming,
                notice = "漫游节点",
                position = sceneSpectator.transform.position,
                rotation = sceneSpectator.transform.rotation
            };
            Editor.CameraModule.Add(cameraframe);
        }
    }
}

/*
 * Displays one timeline clip as a pooled UI block and routes pointer, selection, deletion and
 * property-panel requests to the editor's timeline services. A pool hands the block out through
 * Prepare, SetTimelineClip binds the data clip, and SetOffset positions it. Refresh then sizes the
 * block from the clip's pixel width and places it at the clip's start time minus the horizontal
 * scroll offset. Selection state lives on the bound clip rather than on this component, so
 * isSelected reads and writes through to it. Subclasses are expected to override onSetTimelineClip
 * and UpdateDisplayWhileTimelineRefresh, whose base versions only log.
 */
using PeldaRel.Properties;
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using PeldaRel.Datas;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.EditorUI
{
    /// <summary>
    ///     时间轴片段UI基类，用于定义时间轴片段的UI显示方式。
    /// </summary>
    public class TimelineClipUI : Interactable, IRecyclable, IObjectPoolObject, ISelectableObject,
        Properties.Core.IPropertiesProvider, IDoubleClickResponsor
    {
        /// <summary>
        /// Reads and writes go to the bound clip. With no clip the getter returns false, logging
        /// only while the object is active, and the setter does nothing, so onSelectedStateChanged
        /// fires only when a clip is bound.
        /// </summary>
        public bool isSelected
        {
            get
            {
                if (clip != null) return clip.IsSelected;

                if (gameObject.activeInHierarchy) EvravelDebug.LogWarning("Clip is Null Should Not test is selected");

                return false;
            }
            set
            {
                if (clip != null)
                {
                    clip.IsSelected = value;

                    onSelectedStateChanged();
                }
            }
        }

        /// <summary>
        /// 时间轴片段
        /// </summary>
        public Timelines.TimelineClip clip;

        /// <summary>
        /// Horizontal scroll position in pixels, set by SetOffset and subtracted from the clip's
        /// start position in applyNewLocation.
        /// </summary>
        protected float timelineOffset_pixel;

        [SerializeField] protected Graphic MainGraphic;
        [SerializeField] protected Image IconGraphic;
        [SerializeField] protected Text TxtLabel;
        public virtual string ContentType { get; } = "GenericContent";
        public Properties.Core.IProperty[] Properties => GetProperties();
        public object TargetObject => this;

        public virtual string PropertyPanelName => "时间轴 - " + name + " - 属性面板";

        protected override void Start()
        {
            // Hover marking and mouse routing in graphicStateChanged depend on this listener,
            // which is registered once at Start.
            onGraphicStateChanged.AddListener(graphicStateChanged);
        }


        /// <summary>
        /// Uses the clip's own properties when the clip is a provider; otherwise falls back to a
        /// single delete action bound to this block.
        /// </summary>
        protected virtual Properties.Core.IProperty[] GetProperties()
        {
            if (clip is Properties.Core.IPropertiesProvider providerObject)
                return providerObject.Properties;

            EvravelDebug.Tips("当前内容(TimelineClip)没有自定义属性, 使用回退内容.");
            // 回退内容
            return new Properties.Core.IProperty[]
            {
                new Property_Function("删除当前片段", deleteThis)
            };
        }


        /// <summary>
        /// Forwarded only when the clip itself is a properties provider; otherwise nothing happens,
        /// and the same holds for deactivation below.
        /// </summary>
        public virtual void OnActivePropertiesPanel()
        {
            if (clip is Properties.Core.IPropertiesProvider providerObject)
                providerObject.OnActivePropertiesPanel();
        }

        public virtual void OnDeactivedPropertiesPanel()
        {
            if (clip is Properties.Core.IPropertiesProvider providerObject)
                providerObject.OnDeactivedPropertiesPanel();
        }

        protected void deleteThis()
        {
            DoDelete();
        }

        public virtual void UpdateDisplayWhileTimelineRefresh()
        {
            EvravelDebug.TipsWarning("这是个时间轴重绘方法,要求子项目重写此方法, 但是不需要继承:" + name);
        }


        /// <summary>
        /// Pins anchors and pivot to the left-middle so anchoredPosition.x is measured from the
        /// row's left edge, then recomputes size and position with the new offset.
        /// </summary>
        public virtual void SetOffset(float offset)
        {
            timelineOffset_pixel = offset;
            Rect.anchorMin = Rect.anchorMax = Rect.pivot = new Vector2(0, 0.5f);
            Refresh();
        }

        /// <summary>
        /// The field is assigned before the two hooks run, so overrides of onSetTimelineClip and
        /// onSelectedStateChanged see the new clip.
        /// </summary>
        public void SetTimelineClip(Timelines.TimelineClip clip)
        {
            this.clip = clip;
            onSetTimelineClip();
            onSelectedStateChanged();
        }

        /// <summary>
        /// Both steps dereference clip, so SetTimelineClip must have been called first.
        /// </summary>
        public void Refresh()
        {
            ApplyNewSizeDelta();
            applyNewLocation();
        }

        public virtual void OnInstantiate()
        {
        }

        public void Prepare()
        {
            gameObject.SetActive(true);
        }

        public void Recycle()
        {
            gameObject.SetActive(false);
        }

        public virtual void SetConfig(Timelines.GenericTimelineClipConfig config)
        {
            // Missing serialized references are found by lookup: a child named Icon, the first
            // Text under this object including inactive ones, and the Graphic on this object
            // itself.
            if (IconGraphic == null) IconGraphic = transform.Find("Icon")?.GetComponent<Image>();

            if (TxtLabel == null) TxtLabel = transform.GetComponentInChildren<Text>(true);
            if (MainGraphic == null) MainGraphic = transform.GetComponent<Graphic>();

            if (config)
            {
                // Running left margin for the label. It starts at 5, and when an icon is shown it
                // grows by the icon's native width plus 5; for example, a 16px icon puts the
                // label's left edge at 26.
                var nextMarginLeft = 5f;
                if (IconGraphic)
                {
                    if (config.Icon != null)
                    {
                        IconGraphic.gameObject.SetActive(true);
                        IconGraphic.color = Color.white;
                        IconGraphic.sprite = config.Icon;
                        var rectTransform = IconGraphic.rectTransform;
                        // Anchors and pivot at (0, 0.5) keep the icon vertically centred, with its
                        // left edge at the current margin.
                        rectTransform.anchorMin = rectTransform.anchorMax = rectTransform.pivot = Vector2.up * 0.5f;
                        IconGraphic.SetNativeSize();
                        rectTransform.anchoredPosition = Vector2.right * nextMarginLeft;
                        nextMarginLeft += rectTransform.rect.width;
                        nextMarginLeft += 5;
                    }
                    else
                    {
                        IconGraphic.gameObject.SetActive(false);
                    }
                }

                if (TxtLabel)
                {
                    TxtLabel.text = config.Text;
                    RectTransform txtRectTransform = TxtLabel.rectTransform;
                    txtRectTransform.anchorMin = Vector2.zero;
                    txtRectTransform.anchorMax = Vector2.one;
                    txtRectTransform.pivot = Vector2.zero;
                    // The label stretches over the whole block, inset by the running margin on the
                    // left, 5 on the right and 2 at top and bottom.
                    txtRectTransform.offsetMin = new Vector2(nextMarginLeft, 2);
                    txtRectTransform.offsetMax = new Vector2(-5, -2);
                }

                if (MainGraphic)
                {
                    MainGraphic.color = config.MainColor;
                }
            }
        }

        public virtual void OnSelected()
        {
            isSelected = true;
            // Selection is stored on the clip first, then the timeline editor is told to draw the
            // select frame.
            PeldaRelEditor.Editor.TimelineEditor.MarkSelect(this, true);
        }

        public virtual void OnDeselected()
        {
            isSelected = false;
            PeldaRelEditor.Editor.TimelineEditor.MarkSelect(this, false);
        }

        /// <summary>
        /// Clears the select frame, the editor selection and the properties panel before removing
        /// the clip from its parent timeline. Touch is called on the editor whether or not the
        /// removal happened.
        /// </summary>
        public virtual void DoDelete()
        {
            PeldaRelEditor.Editor.TimelineEditor.MarkSelect(this, false);
            PeldaRelEditor.Editor.Selection.Select(null);
            PeldaRelEditor.Editor.PropertiesDrawer.Provider = null;
            if (clip.Parent != null)
            {
                clip.Parent.Delete(clip);
                EvravelDebug.Tips("删除时间轴片段 " + clip?.ClipName);
            }
            else
                EvravelDebug.LogError(clip?.ClipName + " 的父时间轴获取失败, 无法删除");

            PeldaRelEditor.Editor.Touch();
        }

        protected virtual void applyNewLocation()
        {
            // x = start time × Time2Pixels − scroll offset; for example, start 4, Time2Pixels 50
            // and offset 120 give x = 80.
            Rect.anchoredPosition = Vector2.right *
                                    (clip.StartTime * PeldaRelEditor.Editor.TimelineSystem.Time2Pixels -
                                     timelineOffset_pixel);
        }

        protected virtual void ApplyNewSizeDelta()
        {
            var width = clip.PixelWidth;
            // Clamped to at least 5 pixels so very short or zero-length clips still have a visible
            // block.
            if (width < 5) width = 5;
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }

        protected virtual void onSetTimelineClip()
        {
            EvravelDebug.LogError("设置内容之后未进行在处理了(" + GetType().Name + ")-" + ContentType);
        }


        protected virtual void graphicStateChanged(GraphicState state)
        {
            // Hover marking is skipped while the clip is selected, because only the select frame
            // is shown then. The mouse state is passed to the timeline system in either case.
            if (!clip.IsSelected)
                PeldaRelEditor.Editor.TimelineEditor.MarkHover(this, state.HasFlag(GraphicState.Active));

            PeldaRelEditor.Editor.TimelineSystem.MouseChange(this, state);
        }


        protected override void onPointerDown()
        {
            // Defaults to the left button and reports right when UserInputUtility.Get(1) is true;
            // the timeline system decides what the click does.
            var selectInput = PointerEventData.InputButton.Left;

            if (UserInputUtility.Get(1)) selectInput = PointerEventData.InputButton.Right;

            PeldaRelEditor.Editor.TimelineSystem.Click(this, selectInput);
        }

        protected virtual void onSelectedStateChanged()
        {
        }

        #region 魔术方法

        public override string ToString()
        {
            return "时间轴片段UI (" + ContentType + ") " + name;
        }

        #endregion

        public virtual void OnDoubleClick()
        {
            // A double-click makes the properties panel blink.
            PeldaRelEditor.Editor.UI.PropertiesPanel.Blink();
            EvravelDebug.TipsWarning("响应选中后的双击");
        }
    }
}

/*
 * A timeline clip that stands for one VisionGraphicBehaviour on the canvas and builds the property
 * editors for it. UpdataAnimInfo reads the clip's timing and name from the source and then
 * rebuilds the editors. Edits made in those editors are written back to the source: name, start
 * and end, position, and size in the subclasses. Name and timing edits set isDirty so the clip's
 * timeline bar can redraw. The image and text subclasses supply their own Size editor with a size
 * listener, and the text subclass adds a text-content editor through extra_properties.
 * UpdataAnimInfo must run with a real source before the edit handlers are used, since they all
 * dereference Source.
 */
using PeldaRel.Properties;
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;
using PeldaRel.Datas;
using PeldaRel.Properties.Core;
using Object = UnityEngine.Object;

namespace PeldaRel
{
    public class TimelineCanvasClipGraphic : TimelineCanvasClip
    {
        public VisionGraphicBehaviour Source;
        IProperty[] myProperties;
        internal Property_Vector2 p_start_end;
        Property_Vector2 size;
        Property_Vector2 location;
        Property_NameField p_name;
        internal bool isDirty;
        private CanvasModule canvasModule;

        public TimelineCanvasClipGraphic()
        {
            canvasModule = PeldaRelEditor.Editor.CanvasModule;
            // This base size editor has no change listener. The subclasses replace it through the
            // Size override and attach OnSetNewSize there.
            size = new Property_Vector2("尺寸", "宽", "高", 50, 450) {};
            location = new Property_Vector2("位置", "X", "Y", -800, 450);
            location.onValueChanged.AddListener(OnSetNewLocation);
        }
        /// <summary>
        /// The shared renew and reload code reads the size editor only through this property, so an
        /// override changes which editor is filled and shown.
        /// </summary>
        internal virtual Property_Vector2 Size => size;

        internal void UpdataAnimInfo(VisionGraphicBehaviour source)
        {
            try
            {
                // With no source, only placeholder timing and a name are set, and the early return
                // skips the property rebuild, so the previous editors stay in place.
                if (source == null)
                {
                    StartTime = 0;
                    EndTime = 10;
                    ClipName = "元素-空 (未知)";
                    return;
                }

                Source = source;

                source?.CheckReferenceClip();

                StartTime = source.ShowGraphicAnim.StartTime;
                // The clip runs from the start of the show animation to the end of the hide
                // animation, so both animations lie inside it.
                EndTime = source.HideGraphicAnim.End;
                ClipName = "元素-" + source.name;
            }
            catch
            {
                // ignored
            }

            // This runs after the try block, so the properties are rebuilt even if reading the
            // source threw partway through.
            OnUpdataAnimInfoRenewProperties();
        }

        protected virtual void OnUpdataAnimInfoRenewProperties()
        {
            // The name and start/end editors are recreated on every renew, together with their
            // listeners. The size and location editors persist across renews, and only their
            // values are reassigned.
            p_name = new Property_NameField(Source);
            p_name.SetName = OnSetPropertyName;

            p_start_end = new Property_Vector2("片段起始", "开始", "结束", 0, 65535);
            p_start_end.Value = new UnityEngine.Vector2(StartTime, EndTime);
            p_start_end.onValueChanged.AddListener(OnSetTimelineClipStartAndEnd);

            Size.Value = Source.Rect.rect.size;
            
            location.Value = Source.Rect.anchoredPosition;

            p_start_end.Value = new UnityEngine.Vector2(StartTime, EndTime);

            ReloadProperties();
        }

        protected override IProperty[] GetGraphicProperties()
        {
            // The list is rebuilt on every request. If the rebuild throws, SafeRun keeps the last
            // list, and the base properties are used only when no list has been built yet.
            Program.SafeRun(ReloadProperties, "重新加载属性发生了错误");
            if (myProperties == null || myProperties.Length == 0) return base.GetGraphicProperties();
            return myProperties;
        }

        void ReloadProperties()
        {
            // This sets the panel order: name, start/end, size, position, and then, only when the
            // subclass returns extras, a separator line followed by those extras.
            var list = new System.Collections.Generic.List<IProperty>()
            {
                p_name, p_start_end, Size,location
            };
            
            var xp = extra_properties();
            if (xp.EmptyOrNull() == false)
            {
                list.Add(new Property_Line());
                list.AddRange(xp);
            }
            
            myProperties = list.ToArray();
        }

        protected virtual IProperty[] extra_properties()
        {
            return new IProperty[0];
        }

        void OnSetPropertyName(string name)
        {
            isDirty = true;
            Source.name = name;
        }

        void OnSetTimelineClipStartAndEnd(UnityEngine.Vector2 startAndEnd)
        {
            isDirty = true;
            StartTime = startAndEnd.x;
            EndTime = startAndEnd.y;
            // The source's reference clip is kept in step with the timeline times before
            // OnAfterEdit pushes the new timing into the source's animation.
            Source.referenceClip.start = StartTime;
            Source.referenceClip.end = EndTime;
            OnAfterEdit();
        }

        internal void OnSetNewLocation(UnityEngine.Vector2 position)
        {
            // An unchanged value returns early, so re-setting the same position does no save and
            // no selection-box refresh.
            if (position == Source.Rect.anchoredPosition) return;
            Source.Rect.anchoredPosition = position;

            // 先保存位置信息
            Source.UpdateSaveData();
            canvasModule.UpdateSelectedBox();
        }

        internal void OnSetNewSize(UnityEngine.Vector2 size)
        {
            if (size == Source.Rect.rect.size) return;
            // Width and height are applied separately, each against the current anchors.
            Source.Rect.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Horizontal, size.x);
            Source.Rect.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Vertical, size.y);
            
            Source.UpdateSaveData();
            canvasModule.UpdateSelectedBox();
        }

        public override void OnAfterEdit()
        {
            Source.UpdateAnimateInfo(StartTime, EndTime, 0.2f, 0.2f);
        }

        protected override void onSetDuration()
        {
        }
    }

    class TimelineCanvasClipImage : TimelineCanvasClipGraphic
    {
        /// <summary>
        /// This size editor has its own range and a size listener. It is returned through the Size
        /// override, so the base renew and reload code uses it.
        /// </summary>
        private Property_Vector2 size;

        public TimelineCanvasClipImage()
        {
            size = new Property_Vector2("尺寸", "宽", "高", 50, 1600);
            size.onValueChanged.AddListener(OnSetNewSize);
        }
        internal override Property_Vector2 Size => size;
    }

    class TimelineCanvasClipText : TimelineCanvasClipGraphic
    {

        ExAsset.VisionTextBehaviourTMPro visionText;
        private TextInfoProperty textContent;
        IProperty[] textProperties;
        IProperty textStyle;
        IProperty font;
        IProperty fontStyle;
        private Property_Vector2 size;

        public TimelineCanvasClipText()
        {
            size = new Property_Vector2("尺寸", "宽", "高", 60, 1600);
            size.onValueChanged.AddListener(OnSetNewSize);
        }
        internal override Property_Vector2 Size => size;

        protected override IProperty[] extra_properties()
        {

                // visionText is re-read from Source on every reload. textContent is created only
                // once, so its listener is attached only once.
                visionText = Source as ExAsset.VisionTextBehaviourTMPro;
                if (textContent == null)
                {
                    textContent = new TextInfoProperty(visionText.TextComponent);
                    textContent.onValueChanged.AddListener(SetCanvasText);
                }
                textProperties = new IProperty[]{ textContent};
                return textProperties;

        }

        void SetCanvasText(TextInfo textInfo)
        {
            // The edited font, size, style and text are written into TextData and then applied
            // through SetText. The colour is set directly on the text component after that.
            VisionTextData textData = visionText.TextData;

            textData.FontName = textInfo.Font.FontName;
            textData.FontRefer = textInfo.Font.FontFile;

            textData.FontSize = textInfo.fontSize;
            textData.FontStyle = (int)textInfo.style;
            textData.Text = textInfo.Content;

            visionText.SetText(visionText.Data);

            visionText.TextComponent.color = textInfo.fontColor;
        }
    }
}

/*
 * Scene text object drawn with a TextMeshPro component. Loading a clip rebuilds the font from its
 * stored reference and applies the stored style before the base class continues. Refresh copies
 * text, size, style and alignment from TextData into the component, and saving copies them back,
 * storing the material's look as a style string. Start builds the three panel properties that
 * GetProperties returns.
 */
namespace ExAsset
{
    using CalraRio;
    using LitJson;
    using System;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;

    public class VisionTextBehaviourTMPro : VisionTextBehaviour
    {
        [SerializeField]
        TMP_Text txtComponent;
        HieProperty_Text txt;
        HieProperty_TextInfo info;
        HieProperty_TextDetail detail;
        VisionTextBehaviourTMProStyleControl _styleCtrl;
        /// <summary>
        /// Found or added on first use through EvravelHelper.RawComponent and handed the text
        /// component at that moment, so every later access shares the same instance.
        /// </summary>
        private VisionTextBehaviourTMProStyleControl styleCtrl
        {
            get
            {
                if (!_styleCtrl)
                {
                    _styleCtrl = EvravelHelper.RawComponent<VisionTextBehaviourTMProStyleControl>(gameObject);
                    _styleCtrl.txtComponent = txtComponent;
                }
                return _styleCtrl;
            }
        }

        public TMP_Text TextComponent => txtComponent;

        public PeldaRel.FontStyleData FontStyleData { get; set; }

        protected override void Start()
        {
            base.Start();
            InitProperties();
        }

        /// <summary>
        /// Each property is built only when missing, so repeated calls keep the existing instances
        /// and their handlers.
        /// </summary>
        void InitProperties()
        {
            if (txt == null)
            {
                txt = new HieProperty_Text(txtComponent)
                {
                    FieldName = "文本",
                };
            }
            if (info == null)
            {
                info = new HieProperty_TextInfo(txtComponent)
                {
                    FieldName = "字体",
                };
                // A new font chosen in the panel triggers a refresh of the style control, which
                // works on the same text component.
                info.OnValueChanged = onSetNewFont;
            }
            if (detail == null)
            {
                detail = new HieProperty_TextDetail(styleCtrl)
                {
                    FieldName = "文本细节"
                };
            }
        }

        private void onSetNewFont()
        {
            styleCtrl.Refresh();
        }

        protected override void Refresh()
        {
            txtComponent.text = TextData.Text;
            // The stored size is cast to int, so 24.5 is shown as 24.
            txtComponent.fontSize = (int)TextData.FontSize;
            txtComponent.fontStyle = ((FontStyles)this.TextData.FontStyle);
            txtComponent.alignment = ((TextAlignmentOptions)this.TextData.Alignment);
        }

        protected override void onSetNewReferenceClip()
        {
            var textdataAsset = this.Data.ExtraData;
            // The font is built before the style is handled, and FontStyleData is applied to
            // fontMaterial after that, on top of whatever the style string set.
            txtComponent.font = VisionFontCenter.CreateFontByFontRefer(textdataAsset.FontRefer);
            txtComponent.font.name = textdataAsset.FontName;

            HandleStyleObject(Data.ExtraData.Style);
            var style = this.FontStyleData;
            if (style != null)
            {
                PeldaRel.FontStyleDataHelper.ApplyTo(style, txtComponent.fontMaterial);
            }
            base.onSetNewReferenceClip();
        }

        /// <summary>
        /// A style string starting with a brace is parsed as VisionTextStyleData JSON and passed to
        /// the style control; any other non-empty string goes to LoadDefaultMatStyleByHash. A null
        /// or empty style throws, which stops onSetNewReferenceClip before its base call.
        /// </summary>
        protected void HandleStyleObject(object obj)
        {
            string styleRaw = (string)obj;
            if (string.IsNullOrEmpty(styleRaw))
                throw new System.Exception("txt style cannot be null");
            if (styleRaw.StartsWith("{")) //new style
            {
                var styleObject = JsonMapper.ToObject<VisionTextStyleData>(styleRaw);
                styleCtrl.AsignNew(styleObject);
            }
            else
            {
                LoadDefaultMatStyleByHash(styleRaw);
            }
        }

        void LoadDefaultMatStyleByHash(string txt)
        {
            if (string.IsNullOrEmpty(txt))
                throw new System.Exception("Style hash is null");
        }

        protected override void OnSaveTextBaseData()
        {
            // A missing clip is replaced with a new TextClip before any field is written.
            if (Data == null) this.SetClip(new TextClip());

            TextData.Text = txtComponent.text;
            TextData.FontSize = txtComponent.fontSize;
            // A font not built from a file (the default font shown when the referred file is
            // missing) has no reference; the stored one is kept then.
            var fontRefer = VisionFontCenter.GetFontRefer(txtComponent.font.sourceFontFile);
            if (!string.IsNullOrEmpty(fontRefer))
                TextData.FontRefer = fontRefer;
            TextData.FontName = txtComponent.font.name;
            TextData.FontStyle = (int)txtComponent.fontStyle;
            TextData.Alignment = (int)txtComponent.alignment;
            // Alignment is saved both as its int value, which Refresh reads, and as its name.
            TextData.AlignmentString = txtComponent.alignment.ToString();
            var txtStyle = new VisionTextStyleData(txtComponent.fontMaterial);
            // HandleStyleObject reads this string on the next load and takes its JSON path only if
            // the string starts with a brace.
            TextData.Style = VisionHelper.ToJson(txtStyle, false);

        }

        public override void OnDoubleClicked()
        {
        }

        /// <summary>
        /// Until Start has run InitProperties, all three entries are null.
        /// </summary>
        public ExIProperty[] GetProperties()
        {
            return new List<ExIProperty>()
            {
                txt,info,detail
            }.ToArray();
        }
    }
}

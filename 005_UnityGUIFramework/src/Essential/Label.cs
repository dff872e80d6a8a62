/*
 * Describes a text element. Constructors store font, colour, layout and overflow settings.
 * CreateElements later builds a host with a LabelUI and a Unity Text, copies every setting onto
 * the Text, and hands it to the LabelUI. The element's name is also the displayed text, since the
 * txt argument becomes the name. The Text accessor and the preferred-size properties read the
 * component, which exists only after creation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;


namespace UnityGUIFramework.Essential
{
    public class Label : UGUIEssential
    {
        Text txtComponent;
        Color color;
        int fontSize;
        FontStyle fontStyle;
        float lineSpacing;
        bool supportRichText;
        TextAnchor align;
        UnityEngine.HorizontalWrapMode horizontalWrap;
        UnityEngine.VerticalWrapMode verticalWrap;
        Font font;
        bool raycastTarget;
        bool maskable;
        public Text Text
        {
            get
            {
                return txtComponent;
            }
        }


        /// <summary>
        /// Chains to the colour overload with white text.
        /// </summary>
        public Label(string txt, int fontSize = 13, FontStyle fontStyle = FontStyle.Normal, float lineSpacing = 1, bool supportRichText = false,
            TextAnchor align = TextAnchor.MiddleCenter, UnityEngine.HorizontalWrapMode horizontalWrap = UnityEngine.HorizontalWrapMode.Overflow, UnityEngine.VerticalWrapMode verticalWrap = UnityEngine.VerticalWrapMode.Truncate, Font font = null, bool raycastTarget = false, bool maskable = true,
            params UGUILayoutOption[] opts) : this(txt, Color.white, fontSize, fontStyle, lineSpacing, supportRichText, align, horizontalWrap, verticalWrap, font, raycastTarget, maskable, opts)
        {
        }


        /// <summary>
        /// Same as the colour overload, with normal style and no rich text.
        /// </summary>
        public Label(string txt, Color color, int fontsize, float lineSpacing = 1, TextAnchor textalignment = TextAnchor.MiddleCenter, params UGUILayoutOption[] opts)
            : this(txt, color, fontsize, FontStyle.Normal, lineSpacing, false, textalignment, opts: opts)
        {
        }

        /// <summary>
        /// txt is passed to the base as the element name; there is no separate text field.
        /// </summary>
        public Label(string txt, Color color, int fontSize = 13, FontStyle fontStyle = FontStyle.Normal, float lineSpacing = 1, bool supportRichText = false,
            TextAnchor align = TextAnchor.MiddleCenter, UnityEngine.HorizontalWrapMode horizontalWrap = UnityEngine.HorizontalWrapMode.Overflow, UnityEngine.VerticalWrapMode verticalWrap = UnityEngine.VerticalWrapMode.Truncate, Font font = null, bool raycastTarget = false, bool maskable = true,
            params UGUILayoutOption[] opts) : base(txt, opts)
        {

            this.color = color;
            this.fontSize = fontSize;
            this.fontStyle = fontStyle;
            this.lineSpacing = lineSpacing;
            this.supportRichText = supportRichText;
            this.align = align;
            this.horizontalWrap = horizontalWrap;

            this.verticalWrap = verticalWrap;
            this.font = font;
            this.raycastTarget = raycastTarget;
            this.maskable = maskable;
            // The built-in Arial font is the fallback, so the Text never receives a null font.
            if (this.font == null)
            {
                this.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
            }
        }
        protected override IEnumerator CreateElements()
        {
            LabelUI labelUI = CreateHoster().gameObject.AddComponent<LabelUI>();
            Element = labelUI;
            InitTextComponent();

            // Both the object name and the shown string come from name, that is, the txt argument;
            // later changes go through Text.text.
            txtComponent.name = name;
            txtComponent.text = name;
            txtComponent.color = color;
            txtComponent.fontSize = fontSize;
            txtComponent.fontStyle = fontStyle;
            txtComponent.lineSpacing = lineSpacing;
            txtComponent.supportRichText = supportRichText;
            txtComponent.alignment = align;
            txtComponent.horizontalOverflow = horizontalWrap;

            txtComponent.verticalOverflow = verticalWrap;
            txtComponent.font = font;
            txtComponent.raycastTarget = raycastTarget;
            txtComponent.maskable = maskable;
            // Hands the Text to LabelUI so code holding only the UI component can reach it.
            labelUI.txtComponent = this.Text;

            yield return null;
        }

        void InitTextComponent()
        {
            txtComponent = Element.gameObject.AddComponent<Text>();
            // Runs the framework's setup on the new Text before CreateElements copies this label's
            // settings, so for those settings the label's own values are the ones that remain.
            RectTransformUtil_UnityGUIFramework.SetAsDefaultValue(txtComponent);
        }

        /// <summary>
        /// Reading these before CreateElements has run throws, since Text is still null.
        /// </summary>
        public float preferredHeight { get { return Text.preferredHeight; } }
        public float preferredWidth { get { return Text.preferredWidth; } }
    }
}

/*
 * A text formatting panel that turns toggles into TextMesh Pro style, alignment and spacing values
 * and reports each change through its UnityEvents. Style and spacing toggles only raise dirty
 * flags; Update then rebuilds the style bitmask and picks which spacing editor to show, so several
 * toggle changes in one frame give one event. The Style, Align, CharSpacing and LineSpacing
 * setters raise their event only when the value really changes, and SetStyle, SetAlign and
 * SetSpacing push values from outside through the same setters.
 */
using CalraRio;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HiePropertyDrawer_fontGeoDetail : MonoBehaviour
{
    [SerializeField]
    private Toggle bold;

    [SerializeField]
    private Toggle italy;

    [SerializeField]
    private Toggle underline;

    [SerializeField]
    private Toggle align_left;
    [SerializeField]
    private Toggle align_center;
    [SerializeField]
    private Toggle align_right;
    [SerializeField]
    private Toggle align_flush;

    [SerializeField]
    private Toggle charSpacing;

    [SerializeField]
    private Toggle lineSpacing;

    public UnityEvent<FontStyles> OnFontStyleChanged = new UnityFontStyleEvent();
    private class UnityFontStyleEvent : UnityEvent<FontStyles> { }

    public UnityEvent<int> OnTextAlignChanged = new UnityFontAlignEvent();
    private class UnityFontAlignEvent : UnityEvent<int> { }

    public UnityFloatEvent OnCharSpacingChanged = new UnityFloatEvent();
    public UnityFloatEvent OnLineSpacingChanged = new UnityFloatEvent();

    private bool m_IsFontStyleDirty;

    private FontStyles m_Style;
    private int m_Align;


    [SerializeField]
    private PropertyPop_Spacing spacingPanel;

    private bool m_IsSpacingPanelDirty;
    private float m_CharSpacing;
    private float m_LineSpacing;
    /// <summary>
    /// Starts at -2, a value the check never produces, so the first spacing evaluation always opens
    /// or closes the panel.
    /// </summary>
    private float m_ActiveIndex = -2;

    public FontStyles Style
    {
        get
        {
            return this.m_Style;
        }
        set
        {
            if (m_Style != value)
            {
                m_Style = value;
                OnFontStyleChanged?.Invoke(value);
            }
        }
    }

    public int Align
    {
        get
        {
            return this.m_Align;
        }
        set
        {
            if (m_Align != value)
            {
                m_Align = value;
                OnTextAlignChanged?.Invoke(value);
            }
        }
    }
    public float CharSpacing
    {
        get
        {
            return m_CharSpacing;
        }
        set
        {
            if (this.m_CharSpacing != value)
            {
                this.m_CharSpacing = value;
                OnCharSpacingChanged?.Invoke(value);
            }
        }
    }

    /// <summary>
    /// Line spacing is applied before character spacing; each raises its event only if its value
    /// changes.
    /// </summary>
    internal void SetSpacing(float lineSpacing, float charSpacing)
    {
        LineSpacing = lineSpacing;
        CharSpacing = charSpacing;
    }

    internal void SetStyle(FontStyles fontStyle)
    {
        Style = fontStyle;
    }

    /// <summary>
    /// Turns on the toggle that matches the alignment; that toggle's listener re-enters this
    /// method, and the Align setter suppresses repeated equal values. Justified, flush and
    /// geo-aligned share the flush toggle while Align keeps the exact enum value, and other
    /// alignments set Align without touching any toggle.
    /// </summary>
    internal void SetAlign(TextAlignmentOptions alignment)
    {
        switch (alignment)
        {
            case TextAlignmentOptions.TopLeft:
                align_left.isOn = true;
                break;
            case TextAlignmentOptions.Top:
                align_center.isOn = true;
                break;
            case TextAlignmentOptions.TopRight:
                align_right.isOn = true;
                break;
            case TextAlignmentOptions.TopJustified:
            case TextAlignmentOptions.TopFlush:
            case TextAlignmentOptions.TopGeoAligned:
                align_flush.isOn = true;
                break;
        }
        Align = (int)alignment;
    }

    public float LineSpacing
    {
        get
        {
            return this.m_LineSpacing;
        }
        set
        {
            if (m_LineSpacing != value)
            {
                m_LineSpacing = value;
                OnLineSpacingChanged?.Invoke(value);
            }
        }
    }
    void Start()
    {
        RegisterEvent();
    }

    /// <summary>
    /// Checks the font style flag and the spacing panel flag each frame.
    /// </summary>
    void Update()
    {
        FontStyleDirtyCheck();
        TextSpacingDirtyCheck();
    }

    /// <summary>
    /// The dirty flag is not cleared here, so after the first spacing toggle change the active
    /// index is recomputed every frame, and the panel is only opened or closed when that index
    /// changes. Line spacing wins when both toggles are on; with neither on, the shared panel is
    /// closed.
    /// </summary>
    private void TextSpacingDirtyCheck()
    {
        if (m_IsSpacingPanelDirty)
        {
            float newValue = m_ActiveIndex;
            if (lineSpacing.isOn)
            {
                newValue = 1f;
            }
            else if (charSpacing.isOn)
            {
                newValue = 2f;
            }
            else
            {
                newValue = 
                0f;
            }

            if (m_ActiveIndex != newValue)
            {
                m_ActiveIndex = newValue;

                var index = newValue;
                if (1f.Equals(index))
                {
                    OpenLineSpacingPanel();
                }
                else if (2f.Equals(index))
                {
                    OpenCharSpacingPanel();
                }
                else
                {
                    // Close any panel
                    CloseCharSpacingPanel();
                }

            }
        }

    }

    /// <summary>
    /// Bold adds 1, italic 2 and underline 4, the same bits as FontStyles.Bold, Italic and
    /// Underline; bold plus underline gives 5. Any other style bits set through SetStyle are
    /// dropped once a toggle changes.
    /// </summary>
    private void FontStyleDirtyCheck()
    {
        if (m_IsFontStyleDirty)
        {
            m_IsFontStyleDirty = false;
            int mark = 0x0000;
            if (bold.isOn)
            {
                mark++;
            }
            if (italy.isOn)
            {
                mark += 2;
            }
            if (underline.isOn)
            {
                mark += 4;
            }

            if ((FontStyles)mark != Style)
            {
                Style = (FontStyles)mark;
            }
        }
    }

    private void RegisterEvent()
    {
        bold.onValueChanged.AddListener(BoldValueChanged);
        italy.onValueChanged.AddListener(ItalyValueChanged);
        underline.onValueChanged.AddListener(UnderLineValueChanged);

        align_center?.onValueChanged.AddListener(SetAlignCenter);
        align_left?.onValueChanged.AddListener(SetAlignLeft);
        align_right?.onValueChanged.AddListener(SetAlignRight);
        align_flush?.onValueChanged.AddListener(SetAlignFlush);

        charSpacing?.onValueChanged.AddListener(OpenCharSpacing);
        lineSpacing?.onValueChanged.AddListener(OpenLineShapcing);
    }

    private void OpenLineShapcing(bool arg0)
    {
        SetSpacingPanelDirty();
    }

    private void OpenCharSpacing(bool arg0)
    {
        SetSpacingPanelDirty();
    }

    private void SetSpacingPanelDirty()
    {
        m_IsSpacingPanelDirty =true;
    }

    /// <summary>
    /// The panel gets a getter and a setter that go through LineSpacing, so edits in the panel
    /// raise OnLineSpacingChanged.
    /// </summary>
    private void OpenLineSpacingPanel()
    {
        System.Action<float> callback = (value) => { this.LineSpacing = value; };
        System.Func<float> getter = () => this.LineSpacing;
        spacingPanel.SetOn(getter, callback);
    }
    private void CloseLineSpacingPanel()
    {
        spacingPanel.SetOff();
    }
    /// <summary>
    /// Same as the line panel but bound to CharSpacing, so the single panel edits whichever value
    /// was opened last.
    /// </summary>
    private void OpenCharSpacingPanel()
    {
        System.Action<float> callback = (value) =>
        {
            this.CharSpacing = value;
        }; 
        System.Func<float> getter = () => this.CharSpacing;
        spacingPanel.SetOn(getter, callback);
    }

    private void CloseCharSpacingPanel()
    {
        spacingPanel.SetOff();
    }

    /// <summary>
    /// Each alignment handler acts only when its toggle turns on; turning off does nothing.
    /// </summary>
    private void SetAlignFlush(bool isOn)
    {
        if (isOn)
            SetAlign(TextAlignmentOptions.TopFlush);
    }

    private void SetAlignRight(bool isOn)
    {
        if (isOn)
            SetAlign(TextAlignmentOptions.TopRight);
    }

    private void SetAlignLeft(bool isOn)
    {
        if (isOn)
            SetAlign(TextAlignmentOptions.TopLeft);
    }

    private void SetAlignCenter(bool isOn)
    {
        if (isOn)
            SetAlign(TextAlignmentOptions.Top);
    }

    /// <summary>
    /// Style toggle handlers ignore the new value and only flag a rebuild, so the bitmask is read
    /// from all three toggles on the next Update.
    /// </summary>
    private void UnderLineValueChanged(bool arg0)
    {
        SetFontStyleDirty();
    }
    private void ItalyValueChanged(bool arg0)
    {
        SetFontStyleDirty();
    }
    private void BoldValueChanged(bool arg0)
    {
        SetFontStyleDirty();
    }

    private void SetFontStyleDirty()
    {
        m_IsFontStyleDirty = true;
    }

}

namespace PeldaRel.Datas
{
    /// <summary>
    /// Text style of the project's text data. The single styles share the values of
    /// TMPro.FontStyles (ZalnefenDataHelp.convertTMPro casts them straight across); the
    /// combined ones are the OR of their parts.
    /// </summary>
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3,
        Underline = 4,
        BoldAndUnderline = 5,
        ItalicAndUnderline = 6,
        Bold_Italic_Underline = 7,
        LowerCase = 8,
        UpperCase = 16,
        SmallCaps = 32,
        Strikethrough = 64,
        Superscript = 128,
        Subscript = 256,
        Highlight = 512,
    }
}

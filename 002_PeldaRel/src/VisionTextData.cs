using System;

/// <summary>
/// The saved text of a canvas text clip: content, font, size, style and alignment (TextMeshPro
/// values stored as ints, the alignment also by name) and the material style as JSON.
/// </summary>
[Serializable]
public class VisionTextData
{
    public string Text;

    public string FontName;

    /// <summary>
    /// The font file the text uses, a dependency of the project.
    /// </summary>
    public string FontRefer;

    public float FontSize;

    public int FontStyle;

    public int Alignment;

    public string AlignmentString;

    public string Style;
}

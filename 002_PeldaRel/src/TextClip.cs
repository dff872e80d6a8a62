/// <summary>
/// A graphic clip with text data, given a new short GUID when built.
/// </summary>
public class TextClip : GraphicClip
{
    public VisionTextData ExtraData = new VisionTextData();

    public TextClip() {
        this.GUID = UidGenerator.GetShortId();
    }
}

/// <summary>
/// One rectangle of a texture sheet, in pixels from the top left of the image.
/// </summary>
public class TextureCutInfo
{
    public int x;
    public int y;
    public int width;
    public int height;
}

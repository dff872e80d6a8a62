/*
 * Four corner positions plus Center for placing a watermark.
 */
namespace FFmpegWrapper
{
    public enum WatermarkAlignment
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
        Center
    }
}

/*
 * Video container formats for this namespace, separate from the global VideoFormat enum.
 */
namespace FFmpegWrapper
{
    public enum VideoFormat
    {
        Mp4,
        Avi,
        Flv,
        Mkv,
        Mov,
        WebM,
        Gif
    }

}

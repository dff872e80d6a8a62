/*
 * Audio container formats; Mp3 comes first, so it is the zero default.
 */
namespace FFmpegWrapper
{
    public enum AudioFormat
    {
        Mp3,
        Aac,
        Wav,
        Flac,
        Ogg,
        Aiff,
        Wma
    }
}

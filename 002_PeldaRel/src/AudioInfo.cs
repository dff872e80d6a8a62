using System.Globalization;
using MediaInfoLib;

/// <summary>
/// The first audio track of a file as MediaInfo reports it. Duration is in ticks (100 ns),
/// Bitrate in kbps, SamplingRate in Hz.
/// </summary>
public class AudioInfo
{
    public string Codec { get; set; }

    public string CompressionMode { get; set; }

    public string ChannelPositions { get; set; }

    public long Duration { get; set; }

    public int Bitrate { get; set; }

    public string BitrateMode { get; set; }

    public int SamplingRate { get; set; }

    public AudioInfo()
    {
    }

    /// <summary>
    /// Reads an opened MediaInfo; values it does not report stay empty or 0.
    /// </summary>
    public AudioInfo(MediaInfo mi)
    {
        Codec = mi.Get(StreamKind.Audio, 0, "Format");
        CompressionMode = mi.Get(StreamKind.Audio, 0, "Compression_Mode");
        ChannelPositions = mi.Get(StreamKind.Audio, 0, "ChannelPositions");
        BitrateMode = mi.Get(StreamKind.Audio, 0, "BitRate_Mode");
        if (double.TryParse(mi.Get(StreamKind.Audio, 0, "Duration"), NumberStyles.Float, CultureInfo.InvariantCulture, out var ms))
        {
            Duration = (long)(ms * 10000);
        }
        if (double.TryParse(mi.Get(StreamKind.Audio, 0, "BitRate"), NumberStyles.Float, CultureInfo.InvariantCulture, out var bps))
        {
            Bitrate = (int)(bps / 1000);
        }
        if (double.TryParse(mi.Get(StreamKind.Audio, 0, "SamplingRate"), NumberStyles.Float, CultureInfo.InvariantCulture, out var hz))
        {
            SamplingRate = (int)hz;
        }
    }
}

/*
 * Parses ffmpeg's text report with regular expressions. One pattern finds the duration and another
 * finds each stream line; smaller patterns then pull size, frame rate, sample rate and bitrate
 * from the rest of that line. Streams are kept in the order they appear in the text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace FFmpegWrapper
{
    /// <summary>
    /// What ffmpeg reports about a media file (the text of "ffmpeg -i"): its duration and its
    /// streams. The text it was read from is kept, so it can be saved and read again.
    /// </summary>
    public class VideoMetadata
    {
        public class StreamInfo
        {
            /// <summary>video, audio, subtitle or data</summary>
            public string CodecType;
            public string Codec;
            public int? Width;
            public int? Height;
            public double? FrameRate;
            public int? SampleRate;
            /// <summary>kb/s</summary>
            public int? Bitrate;
        }

        public string Source { get; private set; }

        public TimeSpan? Duration { get; private set; }

        public List<StreamInfo> Streams { get; } = new List<StreamInfo>();

        /// <summary>
        /// The last video stream; null when the file has none.
        /// </summary>
        public StreamInfo MainVideoStream => Streams.LastOrDefault(s => s.CodecType == "video");

        /// <summary>
        /// Hours and minutes are whole numbers, while seconds may have a fraction; "Duration:
        /// 00:01:30.50" gives 90.5 seconds. A value such as N/A does not match, so Duration stays
        /// null.
        /// </summary>
        static readonly Regex durationPattern = new Regex(@"Duration:\s*(\d+):(\d+):(\d+(?:\.\d+)?)");
        /// <summary>
        /// Group 1 is the kind, group 2 the codec name up to the first space or comma, and group 3
        /// the rest of the line. For example, "Stream #0:0(und): Video: h264 (High), yuv420p,
        /// 1920x1080, 29.97 fps" gives Video, h264 and the tail.
        /// </summary>
        static readonly Regex streamPattern = new Regex(@"Stream #\d+:\d+\S*:\s*(Video|Audio|Subtitle|Data):\s*([^\s,]+)(.*)");
        /// <summary>
        /// Needs two to five digits on each side between word boundaries, so 1920x1080 matches;
        /// only the first match in the tail is used.
        /// </summary>
        static readonly Regex sizePattern = new Regex(@"\b(\d{2,5})x(\d{2,5})\b");
        static readonly Regex fpsPattern = new Regex(@"([\d.]+)\s*fps");
        static readonly Regex ratePattern = new Regex(@"(\d+)\s*Hz");
        static readonly Regex bitratePattern = new Regex(@"(\d+)\s*kb/s");

        /// <summary>
        /// Always gives a metadata object; true when the text held a duration or a stream.
        /// </summary>
        public static bool TryParse(string text, out VideoMetadata metadata)
        {
            // Source is set before any check, so even a failed parse keeps the text, with null
            // stored as empty.
            metadata = new VideoMetadata { Source = text ?? string.Empty };
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            var duration = durationPattern.Match(text);
            if (duration.Success)
            {
                metadata.Duration = TimeSpan.FromHours(int.Parse(duration.Groups[1].Value))
                    + TimeSpan.FromMinutes(int.Parse(duration.Groups[2].Value))
                    + TimeSpan.FromSeconds(double.Parse(duration.Groups[3].Value, CultureInfo.InvariantCulture));
            }
            foreach (Match m in streamPattern.Matches(text))
            {
                var stream = new StreamInfo
                {
                    CodecType = m.Groups[1].Value.ToLowerInvariant(),
                    Codec = m.Groups[2].Value
                };
                string rest = m.Groups[3].Value;
                if (stream.CodecType == "video")
                {
                    var size = sizePattern.Match(rest);
                    if (size.Success)
                    {
                        stream.Width = int.Parse(size.Groups[1].Value);
                        stream.Height = int.Parse(size.Groups[2].Value);
                    }
                    var fps = fpsPattern.Match(rest);
                    if (fps.Success)
                    {
                        stream.FrameRate = double.Parse(fps.Groups[1].Value, CultureInfo.InvariantCulture);
                    }
                }
                else if (stream.CodecType == "audio")
                {
                    var rate = ratePattern.Match(rest);
                    if (rate.Success)
                    {
                        stream.SampleRate = int.Parse(rate.Groups[1].Value);
                    }
                }
                // Bitrate is read for every stream kind, from the first kb/s figure in the tail.
                var bitrate = bitratePattern.Match(rest);
                if (bitrate.Success)
                {
                    stream.Bitrate = int.Parse(bitrate.Groups[1].Value);
                }
                metadata.Streams.Add(stream);
            }
            return metadata.Duration.HasValue || metadata.Streams.Count > 0;
        }
    }
}

using System;

namespace FFmpegWrapper
{
    /// <summary>
    /// A point in a media file, written the way ffmpeg reads a time: "HH:MM:SS.mmm".
    /// </summary>
    public class FFmpegTime
    {
        public float Seconds { get; }

        public FFmpegTime(float seconds)
        {
            Seconds = seconds;
        }

        public override string ToString()
        {
            var t = TimeSpan.FromMilliseconds(Math.Round(Seconds * 1000.0));
            return $"{(int)t.TotalHours:00}:{t.Minutes:00}:{t.Seconds:00}.{t.Milliseconds:000}";
        }
    }
}

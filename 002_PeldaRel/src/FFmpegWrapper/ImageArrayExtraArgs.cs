using System.Collections.Generic;
using System.Globalization;

namespace FFmpegWrapper
{
    /// <summary>
    /// Arguments that make ffmpeg save the frames of a video between start and end (either may be
    /// null for the file's own start or end) as numbered images, at fps frames a second when set.
    /// </summary>
    public class ImageArrayExtraArgs
    {
        public FFmpegTime Start { get; }
        public FFmpegTime End { get; }
        public string InputFile { get; }
        public string OutputPattern { get; }
        public float? Fps { get; }
        /// <summary>
        /// Accelerators that ffmpeg reports; the first of "cuda" and "qsv" found decodes the input.
        /// </summary>
        public string[] Hwaccels { get; set; }

        public ImageArrayExtraArgs(FFmpegTime start, FFmpegTime end, string inputFile, string outputPattern, float? fps)
        {
            Start = start;
            End = end;
            InputFile = inputFile;
            OutputPattern = outputPattern;
            Fps = fps;
        }

        public string GetFFmpegCommand()
        {
            List<string> commandBuilder = new List<string> { "-hide_banner" };
            if (Hwaccels != null)
            {
                foreach (var opt in Hwaccels)
                {
                    if (opt == "cuda" || opt == "qsv")
                    {
                        commandBuilder.Add($"-hwaccel {opt}");
                        break;
                    }
                }
            }
            if (Start != null)
                commandBuilder.Add($"-ss {Start}");
            if (End != null)
                commandBuilder.Add($"-to {End}");
            commandBuilder.Add($"-i \"{InputFile}\"");
            if (Fps != null)
                commandBuilder.Add($"-vf fps={Fps.Value.ToString(CultureInfo.InvariantCulture)}");
            commandBuilder.Add($"-y \"{OutputPattern}\"");
            return string.Join(" ", commandBuilder);
        }
    }
}

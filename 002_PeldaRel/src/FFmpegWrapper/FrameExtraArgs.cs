using System.Collections.Generic;

namespace FFmpegWrapper
{
    /// <summary>
    /// Arguments that make ffmpeg save the one frame of InputFile at StartTime as OutputFile,
    /// scaled when Width or Height is set (a missing side keeps the aspect ratio).
    /// </summary>
    public class FrameExtraArgs
    {
        public string InputFile { get; set; }
        public string OutputFile { get; set; }
        public FFmpegTime StartTime { get; set; }
        public int? Width { get; set; }
        public int? Height { get; set; }

        public override string ToString()
        {
            List<string> commandBuilder = new List<string> { "-hide_banner" };
            if (StartTime != null)
                commandBuilder.Add($"-ss {StartTime}");
            commandBuilder.Add($"-i \"{InputFile}\"");
            commandBuilder.Add("-frames:v 1");
            if (Width != null || Height != null)
                commandBuilder.Add($"-vf scale={Width ?? -1}:{Height ?? -1}");
            commandBuilder.Add($"-y \"{OutputFile}\"");
            return string.Join(" ", commandBuilder);
        }
    }
}

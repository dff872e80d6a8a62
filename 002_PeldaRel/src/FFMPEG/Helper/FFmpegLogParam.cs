/*
 * Splits FFmpeg log text into name/value pairs. ConvertToParams cuts a line at commas, and
 * CreateFromString cuts each piece at its first separator and trims both sides. For example,
 * "Stream #0:0, Video: h264" yields ("Stream #0", "0") and ("Video", "h264").
 */
using UnityEngine;

namespace FFMPEG.Helper
{
    public class FFmpegLogParam
    {
        public string propertyName
        {
            get;
            set;
        }
        public string value
        {
            get;
            set;
        }
        /// <summary>
        /// size=384비트 time=00:00:01.80 bitrate=1661.3kbits/s speed=3.75x
        /// </summary>
        /// <param name="line"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static FFmpegLogParam CreateFromString(string line, string separator = ":")
        {
            // Null or empty input gives an instance whose name and value are both null.
            if (string.IsNullOrEmpty(line))
            {
                return new FFmpegLogParam();
            }
            try
            {
                if (line.Contains(separator))
                {
                    FFmpegLogParam vLogParam = new FFmpegLogParam();
                    // Only the first separator splits, so "time: 00:00:01" keeps "00:00:01" as the
                    // value.
                    int index = line.IndexOf(separator);
                    vLogParam.propertyName = line.Substring(0, index).Trim();
                    vLogParam.value = line.Substring(index + 1).Trim();
                    return vLogParam;
                }
                // Without a separator, the whole trimmed text becomes the name and value stays
                // null.
                return new FFmpegLogParam()
                {
                    propertyName = line.Trim()
                };
            }
            catch { }
            // Reached only after an exception is caught, so callers can receive null.
            return null;
        }

        public static FFmpegLogParam[] ConvertToParamsValues(string line)
        {
            var sizeptr = VisionHelper.Between(line, "size=", "time=");
            var timeptr = VisionHelper.Between(line, "time=", "bitrate=");
            var bitrateptr = VisionHelper.Between(line, "bitrate=", "speed=");
            string speedptr = line.Substring(line.LastIndexOf('=') + 1);

            return null;
        }

        /// <summary>
        /// Returns one entry per comma-separated piece, in order. Empty input gives an empty array,
        /// and an empty piece between two commas gives an instance with null name and value.
        /// </summary>
        public static FFmpegLogParam[] ConvertToParams(string line)
        {
            if (string.IsNullOrEmpty(line))
            {
                return new FFmpegLogParam[0];
            }
            string[] lines = line.Split(',');
            int length = lines.Length;
            FFmpegLogParam[] vFFmpegLogParams = new FFmpegLogParam[length];
            for (int i = 0; i < length; i++)
            {
                vFFmpegLogParams[i] = FFmpegLogParam.CreateFromString(lines[i], ":");
            }
            return vFFmpegLogParams;
        }
    }
}

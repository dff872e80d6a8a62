using System.Linq;
using LitJson;

namespace FFmpegWrapper
{
    public static class VisionMetaExtension
    {
        /// <summary>
        /// Registers the JSON converters that save a VideoMetadata as the ffmpeg text it was read
        /// from, and read it back by parsing that text. Call it before project data is read or
        /// written.
        /// </summary>
        public static void Touch()
        {
            JsonMapper.RegisterExporter<VideoMetadata>((meta, writer) => writer.Write(meta.Source));
            JsonMapper.RegisterImporter<string, VideoMetadata>(text =>
            {
                VideoMetadata.TryParse(text, out var meta);
                return meta;
            });
        }

        /// <summary>
        /// True when the media holds a sound track.
        /// </summary>
        public static bool TestAudioStream(this VideoMetadata meta)
        {
            return meta != null && meta.Streams.Any(s => s.CodecType == "audio");
        }
    }
}

/*
 * Copies an audio stream's properties, as read through the FFmpegWrapper AudioInfo type, into the
 * typed payload of a Meta wrapper. AudioMetaData is that payload, and AudioMeta is the
 * Meta<AudioMetaData> form that carries it.
 */
using FFmpegWrapper;
using PeldaRel.Module.Core;

namespace PeldaRel
{
    public class AudioMetaData
    {
        public string Codec;

        public string CompressionMode;

        /// <summary>
        /// OPUS Multi-channel layout may found in https://datatracker.ietf.org/doc/html/draft-ietf-codec-ambisonics-14#name-opus_multistream-packets
        /// </summary>
        public string ChannelPositions;//声道布局 格式说明《opus_multistream》https://datatracker.ietf.org/doc/html/draft-ietf-codec-ambisonics-14#name-opus_multistream-packets

        public long Duration;

        /// <summary>
        /// kbps(kilobits per second)
        /// </summary>
        public int Bitrate;

        /// <summary>
        /// Constant or Variable
        /// </summary>
        public string BitrateMode;

        public int SamplingRate;
    }

    public class AudioMeta : Meta<AudioMetaData>
    {
        public AudioMeta()
        {
        }
        /// <summary>
        /// The implicit base constructor runs first, so Data already holds a new AudioMetaData and
        /// ContentType is "AudioMetaData". This body only fills in the seven fields, one to one.
        /// </summary>
        public AudioMeta(AudioInfo audioInfo)
        {
            Data.Codec = audioInfo.Codec;
            Data.CompressionMode = audioInfo.CompressionMode;
            Data.ChannelPositions = audioInfo.ChannelPositions;
            Data.Duration = audioInfo.Duration;
            Data.Bitrate = audioInfo.Bitrate;
            Data.BitrateMode = audioInfo.BitrateMode;
            Data.SamplingRate = audioInfo.SamplingRate;
        }
    }
}

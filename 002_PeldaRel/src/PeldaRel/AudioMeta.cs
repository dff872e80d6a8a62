/*
 * Copies the audio properties of a TTSInfo into the Data of a TTSMeta, whose TTSMetaData adds
 * nothing to AudioMetaData; the parameterless constructor leaves Data untouched.
 */
using PeldaRel.UI.TTS;

namespace PeldaRel
{
    public class TTSMeta : Meta<TTSMetaData>
    {
        public TTSMeta()
        {
        }

        public TTSMeta(TTSInfo ttsInfo)
        {
            Data.Codec = ttsInfo.Codec;
            Data.CompressionMode = ttsInfo.CompressionMode;
            Data.ChannelPositions = ttsInfo.ChannelPositions;
            Data.Duration = ttsInfo.Duration;
            Data.Bitrate = ttsInfo.Bitrate;
            Data.BitrateMode = ttsInfo.BitrateMode;
            Data.SamplingRate = ttsInfo.SamplingRate;
        }
    }

    public class TTSMetaData : AudioMetaData
    {
        public TTSMetaData()
        {
        }
    }
}

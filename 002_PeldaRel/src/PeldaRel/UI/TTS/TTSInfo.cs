/*
 * Audio information for text-to-speech items, optionally built from MediaInfo.
 */
using MediaInfoLib;
using System;

namespace PeldaRel.UI.TTS
{
    [Serializable]
    public class TTSInfo : AudioInfo
    {
        public TTSInfo()
        {
        }

        public TTSInfo(MediaInfo mi) : base(mi)
        {
        }
    }
}

// Stand-in for the decoding of Unity's audio loader (FMOD): a downloaded body becomes a clip from
// its content, a WAV (read by AudioClip) or an MPEG audio stream (decoded by the NLayer package);
// a body that is neither fails to decode, as FMOD's "unsupported file or audio format".
using System.Collections.Generic;
using System.IO;
using NLayer;

namespace UnityEngine.Networking
{
    static class AudioClipDecoding
    {
        /// <summary>The clip of the body, or null when the body is neither a WAV nor MPEG audio.</summary>
        internal static AudioClip Decode(byte[] body, string name)
        {
            var clip = AudioClip.FromWav(body) ?? FromMpeg(body);
            if (clip != null) clip.name = name;
            return clip;
        }

        static AudioClip FromMpeg(byte[] body)
        {
            try
            {
                using (var mpeg = new MpegFile(new MemoryStream(body)))
                {
                    var samples = new List<float>();
                    var buffer = new float[4096];
                    int n;
                    while ((n = mpeg.ReadSamples(buffer, 0, buffer.Length)) > 0)
                    {
                        for (int i = 0; i < n; i++) samples.Add(buffer[i]);
                    }
                    if (samples.Count == 0) return null;
                    var clip = AudioClip.Create("", samples.Count / mpeg.Channels, mpeg.Channels, mpeg.SampleRate, false);
                    clip.SetData(samples.ToArray(), 0);
                    return clip;
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}

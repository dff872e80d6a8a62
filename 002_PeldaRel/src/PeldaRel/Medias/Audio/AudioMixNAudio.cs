/*
 * Mixes several prepared tracks into one WAV file. Process turns each AudioMixOption into a sample
 * stream with NAudioEvravelStream.Process, converts it to 44100 Hz stereo in SyncWithFormat so
 * every mixer input has the same format, mixes them, and has SaveMixedAudio write
 * Temp\mxaudio.wav. Progress goes through AudioMixingLog, which maps a 0 to 1 value into the 0.8
 * to 0.9 part of the value given to VideoOutputUtil.UpdateProgress.
 */
using System;
using System.Collections.Generic;
using Evravel;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace PeldaRel.Medias.Audio
{
    public class AudioMixNAudio
    {
        public static void EnsureFinishedTime(string input_file, string output_file, float timeEnd){
            try
            {
                // Only opening the input is attempted; a read failure is rethrown wrapped in
                // InvalidOperationException.
                new AudioFileReader(input_file);
            }
            catch (Exception ex)
            {
                // 捕获并抛出有意义的异常信息
                throw new InvalidOperationException("Failed to read audio file.", ex);
            }
        }

        static void AudioMixingLog(string log = null, float progress = 0f)
        {
            // Maps 0 to 1 onto 0.8 to 0.9; for example 0.7 becomes 0.87.
            progress = 0.8f + progress * 0.1f;
            VideoOutputUtil.UpdateProgress(progress, true);
            if(string.IsNullOrWhiteSpace(log))
            {
                log = "音频合成中：" + string.Format("{0:P1}%", progress);
            }
            EvravelDebug.Log(log);
            VideoOutputUtil.UpdateText(log);
        }
        public static void Process(List<AudioMixOption> args)
        {
            int count = args.Count;
            List<ISampleProvider> providers = new List<ISampleProvider>();
            // Only the sample rate and channel count of this format are used, by SyncWithFormat;
            // its encoding is never applied.
            WaveFormat format = WaveFormat.CreateALawFormat(44100, 2);
            for (int i = 0; i < count; i++)
            {
                // Preparation uses 0 to 0.7 of the local range: with 4 tracks the steps are 0,
                // 0.175, 0.35 and 0.525, shown overall as 0.8 to 0.8525.
                float progress = (float)i / count * 0.7f;
                AudioMixingLog("制备音频中...", progress);
                ISampleProvider evravelStream = SyncWithFormat(NAudioEvravelStream.Process(args[i]), format);
                providers.Add(evravelStream);
            }

            MixingSampleProvider mixedAudio = new MixingSampleProvider(providers);
            string outputFilePath = "Temp\\mxaudio.wav";
            SaveMixedAudio(mixedAudio, outputFilePath);
        }

        private static ISampleProvider SyncWithFormat(ISampleProvider sampler, WaveFormat format)
        {
            if (sampler.WaveFormat.SampleRate != format.SampleRate)
            {
                sampler = new WdlResamplingSampleProvider(sampler, format.SampleRate);
            }
            if (sampler.WaveFormat.Channels != format.Channels)
            {
                switch (format.Channels)
                {
                    case 1:
                        sampler = sampler.ToMono();
                        break;
                    case 2:
                        sampler = sampler.ToStereo();
                        break;
                }
            }
            
            // Stereo is requested again after the switch, whatever the target channel count.
            sampler = sampler.ToStereo();
            
            return sampler;
        }

        static void SaveMixedAudio(ISampleProvider mixedAudio, string outputFilePath)
        {
            EvravelDebug.Tips($"输出音频至:" + outputFilePath);
            float written = 0f;
            // Disposing the writer at the end of the using block completes the WAV header with the
            // final data length.
            using (WaveFileWriter writer = new WaveFileWriter(outputFilePath, mixedAudio.WaveFormat))
            {
                // 写入音频数据  
                float[] buffer = new float[mixedAudio.WaveFormat.SampleRate * mixedAudio.WaveFormat.Channels];
                // Read returns a count of float samples; the buffer holds one second of audio,
                // SampleRate times Channels samples.
                int bytesRead;
                while ((bytesRead = mixedAudio.Read(buffer, 0, buffer.Length)) > 0)
                {
                    written += bytesRead;
                    float progress = 0.85f;
                    // written counts samples, so the MB figure is that count divided by 1024
                    // twice; progress is fixed at 0.85, shown overall as 0.885.
                    AudioMixingLog("写入音频数据中..." + (written / 1024 / 1024)+"MB", progress);
                    writer.WriteSamples(buffer, 0, bytesRead);
                }
            }
        }

    }
}

/*
 * Mixes a list of audio clips into one WAV file. Each clip is read and goes through optional
 * fade-in, delay, trim, fade-out, volume and pitch stages in that fixed order. It is then added to
 * a 44.1 kHz stereo float mixer, which rejects a clip with another rate or channel count. The
 * mixer is rendered to the output path, so the file runs as long as the longest processed clip.
 * Every opened reader is disposed after writing, even when a step throws.
 */
using System;
using System.Collections.Generic;
using Ionic.Zip;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
namespace PeldaRel.Audio.NAudioExtens
{
    public class AudioProcessor
    {
        // 这是一个公共方法，可以在程序中的其他地方调用
        public void ProcessAndMixAudio(List<AudioMixOption> audioOptionsList, string outputFilePath)
        {
            // 创建 MixingSampleProvider
            var mixingSampleProvider = new MixingSampleProvider(WaveFormat.CreateIeeeFloatWaveFormat(44100, 2));
            // Holds each opened reader so the finally block can dispose it; the sample chains only
            // wrap the readers.
            var readers = new List<AudioFileReader>();
            try
            {
                // 遍历每个音频选项
                foreach (var audioOptions in audioOptionsList)
                {
                    // 读取音频文件
                    var audioFile = new AudioFileReader(audioOptions.filename);
                    readers.Add(audioFile);
                    var audioSampleProvider = audioFile.ToSampleProvider();

                    // 如果设置了淡入，才创建淡入效果
                    if (audioOptions.fadein > 0)
                    {
                        // The fade-in wraps the clip itself, before any leading silence, so it starts
                        // with the sound and lasts the fadein seconds.
                        var fadeInProvider = new FadeInOutSampleProvider(audioSampleProvider);
                        // BeginFadeIn takes milliseconds, so fadein 2 gives a 2000 ms ramp.
                        fadeInProvider.BeginFadeIn(audioOptions.fadein * 1000);
                        audioSampleProvider = fadeInProvider;
                    }

                    if (audioOptions.offset > 0)
                    {
                        audioSampleProvider = new OffsetSampleProvider(audioSampleProvider)
                        {
                            DelayBy = TimeSpan.FromSeconds(audioOptions.offset)
                        };
                    }
                    if (audioOptions.duration > 0)
                    {
                        // Take counts from the start of the delayed stream, so the leading silence
                        // is part of the duration: offset 3 and duration 5 keep 3 s of silence and
                        // 2 s of sound.
                        audioSampleProvider = new OffsetSampleProvider(audioSampleProvider)
                        {
                            Take = TimeSpan.FromSeconds(audioOptions.duration)
                        };
                    }
                    // 如果设置了淡出，才创建淡出效果
                    if (audioOptions.fadeout > 0)
                    {
                        // The fade-out begins fadeout seconds before the clip's end: the part before
                        // it is read first, then the rest of the same source through the fade.
                        var length = audioFile.TotalTime.TotalSeconds + Math.Max(audioOptions.offset, 0);
                        if (audioOptions.duration > 0) length = Math.Min(length, audioOptions.duration);
                        var fadeOutProvider = new FadeInOutSampleProvider(audioSampleProvider);
                        fadeOutProvider.BeginFadeOut(audioOptions.fadeout * 1000);
                        // If fadeout is longer than length, the Take is 0 and the fade starts with
                        // the first sample.
                        audioSampleProvider = new OffsetSampleProvider(audioSampleProvider) { Take = TimeSpan.FromSeconds(Math.Max(length - audioOptions.fadeout, 0)) }.FollowedBy(fadeOutProvider);
                    }

                    if (audioOptions.volume != 1)
                    {
                        var volumeSampleProvider = new VolumeSampleProvider(audioSampleProvider) { Volume = audioOptions.volume};
                        audioSampleProvider = volumeSampleProvider;
                    }

                    if (audioOptions.speed != 1)
                    {
                        // The speed value is used as a pitch factor; this provider shifts pitch
                        // without changing length, so the offsets, durations and fades above keep
                        // their timing.
                        var shiftedProvider = new SmbPitchShiftingSampleProvider(audioSampleProvider)
                        { PitchFactor = audioOptions.speed};
                        audioSampleProvider = shiftedProvider;
                    }

                    // 添加处理后的音频到 MixingSampleProvider
                    mixingSampleProvider.AddMixerInput(audioSampleProvider);
                }

                // 将 MixingSampleProvider 写入输出文件
                WaveFileWriter.CreateWaveFile(outputFilePath,
                    mixingSampleProvider.ToWaveProvider());
            }
            finally
            {
                foreach (var reader in readers)
                {
                    reader.Dispose();
                }
            }
        }
    }
}

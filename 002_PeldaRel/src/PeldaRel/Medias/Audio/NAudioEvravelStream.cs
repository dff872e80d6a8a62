using Evravel.TTS;
using NAudio;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System;
using System.IO;

namespace PeldaRel.Medias.Audio
{
    public class NAudioEvravelStream
    {
        /// <summary>
        /// Opens Temp/&lt;filename&gt; and applies volume, speed, the offset/duration trim, and
        /// looping. The result lasts end - start seconds and is delayed by start.
        /// </summary>
        public static ISampleProvider Process(AudioMixOption options)
        {
            // 读取音频文件   
            string filePath = options.filename;
            filePath = "Temp" + "/" + filePath;
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("Audio file not found.", filePath);
            }
            filePath = new FileInfo(filePath).FullName;

            AudioFileReader reader;
            try
            {
                reader = new AudioFileReader(filePath);
            }
            catch (Exception ex)
            {
                // 捕获并抛出有意义的异常信息
                throw new InvalidOperationException("Failed to read audio file.", ex);
            }
            reader.Volume = options.volume;
            ISampleProvider sampler = reader.ToSampleProvider();
            float fileDuration = (float)reader.TotalTime.TotalSeconds;

            // 调整音频速度
            if (options.speed != 1.0f) {
                // The samples are read as if recorded at speed times the rate and resampled back,
                // so the clip plays faster and lasts fileDuration / speed, as the repeat math
                // below counts it (offset and duration are then in that time); the pitch factor
                // puts the pitch back.
                var faster = new RawSourceWaveStream(reader, WaveFormat.CreateIeeeFloatWaveFormat((int)(reader.WaveFormat.SampleRate * options.speed), reader.WaveFormat.Channels));
                sampler = new SmbPitchShiftingSampleProvider(new WdlResamplingSampleProvider(faster.ToSampleProvider(), reader.WaveFormat.SampleRate)) {  PitchFactor = 1 / options.speed };
                fileDuration /= options.speed;
            }
            // 截取音频
            if (options.offset < 0 || options.duration < 0)
            {
                throw new ArgumentOutOfRangeException("Offset and duration must be non-negative.");
            }
            if (options.offset != 0 || options.duration >0) 
            {
                sampler = sampler.Skip(TimeSpan.FromSeconds(options.offset));
                // Duration 0 with a non-zero offset takes the rest of the file after the offset.
                var part = options.duration > 0 ? Math.Min(options.duration, fileDuration - options.offset) : fileDuration - options.offset;
                sampler = sampler.Take(TimeSpan.FromSeconds(part));
                fileDuration = part;
            }

            // 截取轨道
            float start = options.start;
            float duration = options.end - start;

            // Rounded up: filling 10 seconds with a 4 second clip needs 3 copies. A zero-length
            // clip makes this division infinite.
            float repeatFloat = duration / fileDuration;
            int repeat = (int)repeatFloat;
            repeat += repeatFloat > repeat ? 1 : 0;

            if(!options.loop)
            {
                repeat = 1;
            }

            ISampleProvider concatenating = new ConcatenatingSampleProvider(new ISampleProvider[] { sampler });
            while ((--repeat)>0)
            {
                // Each copy is a fresh reader over the same trimmed part: a reader that has reached
                // its end gives no more samples. The Take below cuts the last copy to duration.
                concatenating = concatenating.FollowedBy(Process(new AudioMixOption(options.filename, options.duration) { volume = options.volume, speed = options.speed, offset = options.offset, end = fileDuration }));
            }

            concatenating = concatenating.Take(TimeSpan.FromSeconds(duration));
            concatenating = new OffsetSampleProvider(concatenating) { DelayBy = TimeSpan.FromSeconds(start) };

            return concatenating;
        }
    }
}

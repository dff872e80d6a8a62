// Stand-in for MixingAudio.exe, the mixing tool the program runs from Managed/ in its folder:
//   MixingAudio --ws="WORKSPACE" --txt="OPTIONS FILE" --fwid="WORK FOLDER" --af="OUTPUT WAV"
// The options file holds ";"-ended entries
//   url=app-storage:/NAME|start_time=S|end_time=E|offset=O|duration=D|fade_in=I|fade_out=F|volume=V|speed=P|loop=-1 or 0
// NAME is a file of the workspace. Debian's ffmpeg decodes it from O for D seconds (0: to its end) at speed P;
// the part is repeated (loop -1) or taken once to fill E - S seconds, faded in and out, scaled by V and added at S
// into a 44.1 kHz stereo 16-bit WAV. Errors go to the standard error and the exit code, and no WAV is written.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

static class MixingAudio
{
    const int Rate = 44100, Channels = 2;

    static int Main(string[] args)
    {
        var arg = args.Select(a => a.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
            .ToDictionary(p => p[0].TrimStart('-'), p => p[1].Trim('"'));
        try
        {
            Directory.CreateDirectory(arg["fwid"]);
            var mix = new List<float>();
            var entries = File.ReadAllText(arg["txt"]).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < entries.Length; i++)
            {
                var e = entries[i].Split('|').Select(f => f.Split(new[] { '=' }, 2)).ToDictionary(f => f[0].Trim(), f => f.Length > 1 ? f[1] : "");
                float Num(string key) => float.Parse(e[key], CultureInfo.InvariantCulture);
                var name = e["url"].Substring(e["url"].IndexOf(":/", StringComparison.Ordinal) + 2);
                var part = Decode(Path.Combine(arg["ws"], name), Num("offset"), Num("duration"), Num("speed"), Path.Combine(arg["fwid"], i + ".raw"));
                int at = (int)(Num("start_time") * Rate) * Channels;
                int span = Math.Max(0, (int)((Num("end_time") - Num("start_time")) * Rate) * Channels);
                int length = e["loop"] == "-1" || part.Length == 0 ? span : Math.Min(span, part.Length);
                int fadeIn = (int)(Num("fade_in") * Rate) * Channels, fadeOut = (int)(Num("fade_out") * Rate) * Channels;
                while (mix.Count < at + length) mix.Add(0f);
                for (int s = 0; s < length && part.Length > 0; s++)
                {
                    float gain = Num("volume");
                    if (s < fadeIn) gain *= (float)s / fadeIn;
                    if (length - s < fadeOut) gain *= (float)(length - s) / fadeOut;
                    mix[at + s] += part[s % part.Length] * gain;
                }
            }
            WriteWav(arg["af"], mix);
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("MixingAudio: " + ex.Message);
            return 1;
        }
    }

    /// <summary>The samples of the file's part, interleaved stereo at 44.1 kHz, decoded by ffmpeg.</summary>
    static float[] Decode(string file, float offset, float duration, float speed, string raw)
    {
        if (!File.Exists(file)) throw new FileNotFoundException("no such audio file: " + file);
        var args = string.Format(CultureInfo.InvariantCulture, "-v error -y -ss {0} {1}-i \"{2}\" {3}-ac {4} -ar {5} -f f32le \"{6}\"",
            offset, duration > 0 ? string.Format(CultureInfo.InvariantCulture, "-t {0} ", duration) : "", file,
            speed != 1 ? string.Format(CultureInfo.InvariantCulture, "-af atempo={0} ", speed) : "", Channels, Rate, raw);
        using (var p = Process.Start(new ProcessStartInfo("ffmpeg", args) { UseShellExecute = false, RedirectStandardError = true }))
        {
            var error = p.StandardError.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new InvalidDataException(file + ": " + error.Trim());
        }
        var bytes = File.ReadAllBytes(raw);
        var samples = new float[bytes.Length / 4];
        Buffer.BlockCopy(bytes, 0, samples, 0, samples.Length * 4);
        File.Delete(raw);
        return samples;
    }

    static void WriteWav(string file, List<float> samples)
    {
        using (var w = new BinaryWriter(File.Create(file)))
        {
            int data = samples.Count * 2;
            w.Write("RIFF".ToCharArray()); w.Write(36 + data); w.Write("WAVEfmt ".ToCharArray());
            w.Write(16); w.Write((short)1); w.Write((short)Channels); w.Write(Rate); w.Write(Rate * Channels * 2); w.Write((short)(Channels * 2)); w.Write((short)16);
            w.Write("data".ToCharArray()); w.Write(data);
            foreach (var s in samples) w.Write((short)(Math.Max(-1f, Math.Min(1f, s)) * short.MaxValue));
        }
    }
}

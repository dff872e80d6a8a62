/*
 * Drives the bundled ffmpeg executable in two ways. Short queries such as metadata and -hwaccels
 * go through safe_process_ffmpeg, which waits and returns the full stdout and stderr text. Longer
 * jobs such as audio extraction, frame extraction and downscaling go through process_ffmpeg_tsk.
 * That method forwards output lines to a log callback, can run its wait on a background thread,
 * and calls onProcessExit after ffmpeg exits. The args objects build the command lines, and when
 * hw is set the result of the -hwaccels query is copied into them first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace FFmpegWrapper
{
    public class FFMPEG_Util
    {

        /// <summary>
        /// No output file is given, so ffmpeg only reports the input's streams, and it prints that
        /// report on stderr. Both streams are joined under "Standard" and "Error" header lines for
        /// VideoMetadata.TryParse. If the process fails to run, both parts hold the same "process
        /// ffmpeg fail:" message.
        /// </summary>
        public static string TryReadVideoMeta(string file)
        {
            //获取原始信息
            safe_process_ffmpeg($"-hide_banner -i \"{file}\"", out string cmd_log, out string cmd_err);

            return string.Join(Environment.NewLine, "Standard", cmd_log, "Error", cmd_err);
        }

        public static string[] TryReadFFmpegHardwareFeatures()
        {
            List<string> accels_list = new List<string>();
            safe_process_ffmpeg($"-hwaccels", out string cmd_log, out string cmd_err);
            try
            {
                if (!string.IsNullOrEmpty(cmd_log))
                {

                    // Splitting only on '\n' leaves a '\r' at the end of Windows line endings; the
                    // Trim calls below remove it.
                    var accel_lines = cmd_log.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var line in accel_lines)
                    {
                        // The header line is skipped and each remaining line is trimmed. For
                        // example, "Hardware acceleration methods:\ncuda\ndxva2\n" gives ["cuda",
                        // "dxva2"], and an empty stdout gives an empty array.
                        if (line.Trim().StartsWith("Hardware acceleration methods:"))
                            continue;
                        if (!string.IsNullOrWhiteSpace(line))
                        {
                            accels_list.Add(line.Trim());
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            return accels_list.ToArray();
        }
        public static bool TryParseVideoMeta(string file, out VideoMetadata metadata)
        {
            // Spawns ffmpeg once and parses the combined text, so success depends entirely on what
            // VideoMetadata.TryParse finds in it.
            return VideoMetadata.TryParse(TryReadVideoMeta(file), out metadata);


        }

        public static void TryExtractAudioFromVideo(string input_video, string output_audio, string format = "mp3",
            Action<string> logProcess = null, Action onProcessExit = null, bool async = true)
        {

            // -vn drops the video stream, -f forces the output format and -y overwrites an
            // existing output file. The job runs on a background thread by default.
            process_ffmpeg_tsk($"-i \"{input_video}\" -vn -f {format} \"{output_audio}\" -y", logProcess, onProcessExit, async);

        }

        public static void TryExtractAFrame(string file, string frame_to_save, float sec,
            Action<string> logProcess = null, Action onProcessExit = null, bool async = true,int? width =null,int? height=null)
        {
            FrameExtraArgs frameExtraArgs = new FrameExtraArgs();
            frameExtraArgs.InputFile = file;
            frameExtraArgs.OutputFile = frame_to_save;
            frameExtraArgs.StartTime = new FFmpegTime(sec);
            frameExtraArgs.Width = width;
            frameExtraArgs.Height = height;

            // Null callbacks are replaced with no-ops before the job is started.
            logProcess ??= (string cmd_log) => { };
            onProcessExit ??= () => { };
            process_ffmpeg_tsk(frameExtraArgs.ToString(), logProcess, onProcessExit, async);

        }



        public static void ExtractFrames(string videoFile, string outputFolder,Action<string> logProcess,
            float? start_sec = null,float? end_sec = null,
            bool hw =true,
            Action onProcessExit = null,
            bool async = false,
            float? fps = null,
            string name_prefix = "frame_",
            string pattern = "%06d",
            string format = ".png")
        {

            // The output folder is created when missing, because ffmpeg does not create
            // directories for image sequences.
            DirectoryInfo dyr = new DirectoryInfo(outputFolder);
            if (!dyr.Exists)
                dyr.Create();

            // With the defaults this gives "outputFolder/frame_%06d.png", which ffmpeg expands to
            // frame_000001.png, frame_000002.png and so on. A null start_sec or end_sec leaves
            // that bound off.
            string vod = Path.Combine(outputFolder, name_prefix + pattern + format);


            var args = new ImageArrayExtraArgs(start_sec != null ? new FFmpegTime(start_sec.Value) : null
                , end_sec != null ? new FFmpegTime(end_sec.Value) : null
                , videoFile,vod, fps);
            if (hw)
            {
                // logProcess is invoked directly here, so it must be non-null when hw is true.
                // Querying accelerators also spawns an extra ffmpeg run before the extraction.
                logProcess.Invoke("using hardware accelerators");
                args.Hwaccels = TryReadFFmpegHardwareFeatures();
            }

            ExtractFrames(args,logProcess,onProcessExit,async);
        }
        public static void ExtractFrames(ImageArrayExtraArgs arg,
            Action<string> logProcess, Action onProcessExit = null, bool async = false)
        {

            // Blocks until ffmpeg exits unless async is true.
            process_ffmpeg_tsk(arg.GetFFmpegCommand(), logProcess, onProcessExit, async);

        }




        public static void DownResolution(Args arg,
            Action<string> logProcess, Action onProcessExit = null, bool async = false)
        {

            // Args.CompleteFFmpegCMD supplies the whole argument string, so this overload only
            // runs it.
            process_ffmpeg_tsk(arg.CompleteFFmpegCMD(), logProcess, onProcessExit, async);

        }

        public static void DownResolution(string inputfile,string outputfile, Action<string> logProcess,int? width,int? height,int? fps, bool async = false, Action onProcessExit = null
            ,bool hw =true, VideoFormat vf = VideoFormat.Mp4, AudioFormat af = AudioFormat.Mp3,
            WatermarkArgs watermark = null
            )
        {
            // Null width, height or fps are passed through to Args unchanged.
            Args a = new Args { InputFilePath = inputfile, OutputFilePath = outputfile,Fps = fps,Watermark = watermark,AddWatermark = true,
                VideoFormat = vf,
                AudioFormat = af,
                Width = width,
                Height = height};
            if (hw)
            {
                logProcess.Invoke("using hardware accelerators");
                a.Hwaccels = TryReadFFmpegHardwareFeatures();
            }


            // logProcess is called without a null check here, so callers must pass one.
            logProcess.Invoke("args prepare finished");
            DownResolution(a, logProcess, onProcessExit, async);

        }

        /// <summary>
        /// Redirecting the streams requires UseShellExecute to be false. After Start, af_processing
        /// starts two tasks that poll stderr and stdout while the process runs, and the calling
        /// thread blocks in WaitForExit, then calls onProcessExit. The reader tasks are not
        /// awaited, so onProcessExit can run while they are still forwarding lines.
        /// </summary>
        private static void process_ffmpeg_tsk(string cmd, Action<string> logProcess, Action onProcessExit = null, bool async = false)
        {
            var startInfo = new ProcessStartInfo(get_ffmpeg_tools());


            startInfo.Arguments = cmd;

            startInfo.CreateNoWindow = true;

            startInfo.RedirectStandardOutput = true;//output 重定向
            startInfo.RedirectStandardError = true;
            startInfo.UseShellExecute = false;// 是否指定操作系统外壳进程启动程序
            var process = new Process();
            process.StartInfo = startInfo;
            logProcess?.Invoke("ffmpeg prepare finished");
            // Each call consumes at most one line. It returns that line, or an empty string when
            // the stream is null, at end of stream, or when reading throws.
            Func<StreamReader,string> reads =(stream)=> {
                if (stream == null) return "";
                try
                {
                    string line;
                    while ((line = stream.ReadLine()) != null)
                    {
                        return line;

                    }
                }
                catch (Exception)
                {
                }
                return string.Empty;
            };


            Action af_processing = () =>
            {
                // The no-op fallback guarantees a non-null logProcess inside the polling loops.
                logProcess ??= (string cmd_log) => { };
                if (logProcess != null)
                {
                    Task.Run(() =>
                    {
                        // The loop ends once HasExited turns true, which is checked before each
                        // line is read.
                        while (!process.HasExited)
                        {
                            try
                            {
                                logProcess.SafeRun( reads(process?.StandardError), "安全运行的时候发生了错误");


                            }
                            catch (Exception e)
                            {
                                e.HandleException();
                            }
                        };
                    });
                    Task.Run(() =>
                    {
                        while (!process.HasExited)
                        {
                            try
                            {
                                logProcess.SafeRun(reads(process?.StandardOutput), $"安全运行的时候发生了错误");
                                
                                
                            }
                            catch (Exception e)
                            {
                                e.HandleException();
                            }
                        };
                    });

                }

                process.WaitForExit();
                onProcessExit?.Invoke();
            };

            // Start runs before the async split, so a missing executable throws to the caller in
            // both modes.
            process.Start();
            logProcess?.Invoke("ffmpeg Running");
            if (async)
            {
                // A background thread does not keep the application alive, so an unfinished job
                // can be cut off at shutdown and onProcessExit may never run.
                Thread clockThread = new Thread(() =>
                {
                    af_processing();
                });
                clockThread.IsBackground = true;
                clockThread.SetApartmentState(ApartmentState.STA);
                clockThread.Start();
            }
            else
            {
                af_processing();
            }

        }

        private static string get_ffmpeg_tools()
        {
            // A relative FileInfo path resolves against the current working directory, so the
            // executable is found only when the process starts from the folder that contains
            // Managed.
            FileInfo archor = new FileInfo(@"Managed/ffmpeg.exe");
            return archor.FullName;
        }
        /// <summary>
        /// The process is only configured here; the caller must start it and read its streams.
        /// </summary>
        private static Process create_ffmpeg_example_process(string arguments)
        {
            string shellPath = get_ffmpeg_tools();

            var process = new Process()
            {
                StartInfo = new ProcessStartInfo()
                {
                    FileName = shellPath,
                    Arguments = arguments,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                }
            };
            return process;
        }


        private static void safe_process_ffmpeg(string cmd, out string log, out string error)
        {

            try
            {
                var process = create_ffmpeg_example_process(cmd);
                process.Start();
                // Stderr is read asynchronously while stdout is read synchronously, so neither
                // pipe can fill up and stall ffmpeg.
                var errorTask = process.StandardError.ReadToEndAsync();

                // Both streams are read to their end, so log and error hold the complete text.
                log = process.StandardOutput.ReadToEnd();
                // Result blocks until stderr reaches its end.
                error = errorTask.Result;
                process.WaitForExit();

            }
            catch (Exception ex)
            {
                // Both outputs always receive a string, never null, so callers can join or parse
                // them without a null check.
                log = error = $"process ffmpeg fail:{cmd}";
                Debug.LogException(ex);
            }

       
        }
    }
}

/*
 * Writes Unity log messages to two files in the Runtime Log folder, which is relative to the
 * process working directory. Application_logMessageReceived has the shape of Unity's
 * Application.LogCallback and passes every message to both loggers. The sample logger records all
 * types as one line with type, time and message. The full logger records only errors, asserts and
 * exceptions, and it adds the stack trace. Each file name is fixed once, from the current time,
 * when LogHandler is first used.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;

namespace PeldaRel.Common
{
    public static class LogHandler
    {
        private static ILogger SampleLog = new FileLogerSample();
        private static ILogger FullLog = new FileLogerFull();

        internal static void Application_logMessageReceived(string condition, string stackTrace, LogType type)
        {
            SampleLog.AppendLog(type, condition, stackTrace);
            FullLog.AppendLog(type, condition, stackTrace);
        }

        private static class VisionReporterUtility
        {
            internal static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:ffff");
            public const string LogRoot = "Runtime Log";
        }
        internal class FileLogerSample : ILogger
        {
            private string fileName;
            public FileLogerSample()
            {
                if (!Directory.Exists(VisionReporterUtility.LogRoot))
                {
                    Directory.CreateDirectory(VisionReporterUtility.LogRoot);
                    Thread.Sleep(100);
                }
                // The colons in the HH:mm:ss:ffff timestamp become hyphens because colons are not
                // allowed in Windows file names, and the timestamp gives each run its own file.
                fileName = $"{VisionReporterUtility.LogRoot}/lwlog_" + VisionReporterUtility.Now().Replace(':', '-') + ".log";
            }
            public void AppendLog(LogType type, string message, string stackTrace)
            {
                // AppendAllText opens, appends and closes the file for every message, and it
                // creates the file on the first one.
                File.AppendAllText(fileName, GetFormatLog(type, message, stackTrace));
            }

            internal string GetFormatLog(LogType type, string message, string stackTrace)
            {
                return $"\n{type}\t{VisionReporterUtility.Now()}:\t{message}";
            }
        }
        internal class FileLogerFull : ILogger
        {
            private string fileName;
            public FileLogerFull()
            {
                if (!Directory.Exists(VisionReporterUtility.LogRoot))
                {
                    Directory.CreateDirectory(VisionReporterUtility.LogRoot);
                    Thread.Sleep(100);
                }
                fileName = $"{VisionReporterUtility.LogRoot}/err_" + VisionReporterUtility.Now().Replace(':','-') + ".log";
            }
            public void AppendLog(LogType type, string message, string stackTrace)
            {
                // Log and Warning messages are dropped, so only Error, Assert and Exception
                // messages reach this file.
                if (type == LogType.Log)
                {
                    return;
                }
                if (type == LogType.Warning)
                {
                    return;
                }
                File.AppendAllText(fileName, GetFormatLog(type, message, stackTrace));
            }

            internal string GetFormatLog(LogType type, string message, string stackTrace)
            {
                return $"\n{type}\t{VisionReporterUtility.Now()}:\t{message}\n{stackTrace}";
            }
        }
        internal interface ILogger
        {
            void AppendLog(LogType type, string message, string stackTrace);
        }
    }
}

/*
 * Formats each message as one timestamped line and appends it to a file for the day. Every public
 * method funnels into Write with its level and LoggerType.
 */
using System;
using System.IO;

namespace BatchService.Framework.Utility
{
    /// <summary>
    /// Writes log lines to logs/yyyy-MM-dd.log beside the application's bin folder, or to the
    /// console when that folder can't be written. A failure to log is swallowed.
    /// </summary>
    public static class LogHelper
    {
        public enum LoggerType
        {
            Other
        }

        /// <summary>
        /// Serialises appends within this process so that concurrent lines do not interleave or
        /// collide on the file.
        /// </summary>
        private static readonly object _lock = new object();

        public static void Debug(object message)
        {
            Write("DEBUG", LoggerType.Other, message);
        }

        public static void Debug(LoggerType type, object message)
        {
            Write("DEBUG", type, message);
        }

        public static void Info(object message)
        {
            Write("INFO", LoggerType.Other, message);
        }

        public static void Error(object message)
        {
            Write("ERROR", LoggerType.Other, message);
        }

        public static void Error(LoggerType type, object message)
        {
            Write("ERROR", type, message);
        }

        private static void Write(string level, LoggerType type, object message)
        {
            // A line reads like yyyy-MM-dd HH:mm:ss.fff ERROR [Other] message; string.Format
            // prints a null message as empty.
            var line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}] {3}{4}", DateTime.Now, level, type, message, Environment.NewLine);
            try
            {
                lock (_lock)
                {
                    // Parent of the library's folder: a library in site/bin logs to site/logs.
                    var folder = Path.Combine(Directory.GetParent(AssemblyHelper.GetBaseDirectory()).FullName, "logs");
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log"), line);
                }
            }
            catch
            {
                // The fallback write is guarded too, so logging never throws.
                try { Console.Error.Write(line); } catch { }
            }
        }
    }
}

using System;
using System.IO;

namespace VIManager.Common
{
    /// <summary>
    /// Appends time-stamped lines to logfile.txt in the application folder. Callers log from
    /// parallel loops, so every write holds one lock; a failed write is dropped.
    /// </summary>
    public static class Log
    {
        private static readonly object _lock = new object();
        private static readonly string logFilePath = AppDomain.CurrentDomain.BaseDirectory + "logfile.txt";

        public static void Writelog(string message)
        {
            lock (_lock)
            {
                try
                {
                    File.AppendAllText(logFilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
                }
                catch (Exception)
                {
                }
            }
        }

        public static void LogExp(Exception ex, string message, bool withStackTrace)
        {
            Writelog(message + " " + (withStackTrace ? ex?.ToString() : ex?.Message));
        }
    }
}

namespace Flow.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public enum Severity { INFO, Debug, Error }

    /// <summary>
    /// Keeps the log lines in memory; logs come from several threads, so the list is locked.
    /// </summary>
    public static class FlowLog
    {
        private static readonly List<string> lines = new List<string>();

        public static void Log(string source, Severity severity, string message)
        {
            lock (lines)
            {
                lines.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + severity + " " + source + " " + message);
            }
        }

        public static void Log(string source, Severity severity, Exception error)
        {
            Log(source, severity, error.ToString());
        }

        /// <summary>
        /// Appends the kept lines to Flow.log in the temp folder.
        /// </summary>
        public static void SaveOnExit()
        {
            lock (lines)
            {
                File.AppendAllLines(Path.Combine(Path.GetTempPath(), "Flow.log"), lines);
            }
        }
    }
}

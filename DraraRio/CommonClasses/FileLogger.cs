using System;
using System.IO;

namespace CommonClasses
{
    /// <summary>
    /// Appends time-stamped lines to Logs/&lt;file&gt;.log beside the program.
    /// </summary>
    public class FileLogger
    {
        private static readonly object LogLock = new object();

        /// <summary>
        /// Writes "time [module] text" as one line; a failure to write is ignored so logging never
        /// stops the caller.
        /// </summary>
        public static void AppendLog(string FileName, string Module, string Text)
        {
            try
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                lock (LogLock)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, FileName + ".log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + Module + "] " + Text + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}

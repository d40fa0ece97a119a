using System;
using System.IO;

namespace Eaglesoft.Writeback.Util
{
    /// <summary>
    /// Appends time-stamped lines to WritebackLog.txt beside the program.
    /// </summary>
    public static class LogWriter
    {
        /// <summary>
        /// Appends one line.
        /// </summary>
        public static void WriteLog(string text)
        {
            File.AppendAllText(Path.Combine(Util.ProgramFolder, "WritebackLog.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text + Environment.NewLine);
        }

        /// <summary>
        /// Appends one error line made of a header and its text.
        /// </summary>
        public static void WriteError(string header, string text)
        {
            WriteLog("ERROR " + header + " " + text);
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Eaglesoft.Writeback.Util
{
    /// <summary>
    /// Settings kept in SscSettings.ini beside the program: "[Section]" lines, each followed by its
    /// "Key=Value" lines.
    /// </summary>
    public static class SscSettingsHelper
    {
        private static string FilePath
        {
            get { return Path.Combine(Util.ProgramFolder, "SscSettings.ini"); }
        }

        /// <summary>
        /// Reads a value; a missing file, section or key reads as empty.
        /// </summary>
        public static string ReadSettings(string section, string key)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, section, key);
            return index < 0 ? string.Empty : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Saves a value, replacing the key's line or adding it under its section.
        /// </summary>
        public static void SaveSettings(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, section, key);
            if (index >= 0)
            {
                lines[index] = key + "=" + value;
            }
            else
            {
                int start = lines.FindIndex(l => l.Trim() == "[" + section + "]");
                if (start < 0)
                {
                    lines.Add("[" + section + "]");
                }
                int end = start < 0 ? -1 : lines.FindIndex(start + 1, l => l.Trim().StartsWith("["));
                lines.Insert(end < 0 ? lines.Count : end, key + "=" + value);
            }
            File.WriteAllLines(FilePath, lines);
        }

        private static List<string> ReadLines()
        {
            return File.Exists(FilePath) ? File.ReadAllLines(FilePath).ToList() : new List<string>();
        }

        private static int FindKey(List<string> lines, string section, string key)
        {
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("["))
                {
                    inSection = line == "[" + section + "]";
                }
                else if (inSection && line.StartsWith(key + "="))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}

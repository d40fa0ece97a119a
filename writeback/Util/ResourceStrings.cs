using System.Globalization;

namespace Eaglesoft.Writeback.Util
{
    /// <summary>
    /// Stands for the strings the code keeps hidden behind numeric keys: each key is given back as
    /// its own text, so Get(1417934302) gives "1417934302" and a hidden command is typed as its key.
    /// </summary>
    public static class ResourceStrings
    {
        /// <summary>
        /// Returns the key as text.
        /// </summary>
        public static string Get(int key)
        {
            return key.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the key as text.
        /// </summary>
        public static string eg(int key)
        {
            return Get(key);
        }

        /// <summary>
        /// Returns the key as text.
        /// </summary>
        public static string GetString(int key)
        {
            return Get(key);
        }
    }
}

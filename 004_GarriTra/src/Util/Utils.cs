using System;

namespace GarriTra.Util
{
    /// <summary>
    /// Small helpers the balloons share.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The program's folder, ending with a separator.
        /// </summary>
        public static string GetBasePath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Display length of a text: a wide (non-ASCII, e.g. Chinese) character counts 2, any other 1; null gives 0.
        /// </summary>
        public static int GetTextLength(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }

            int length = 0;
            foreach (char c in text)
            {
                length += c > 0x7F ? 2 : 1;
            }
            return length;
        }
    }
}

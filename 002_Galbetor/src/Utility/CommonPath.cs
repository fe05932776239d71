using System;
using System.IO;

namespace Galbetor.Utility
{
    /// <summary>
    /// Files kept per user under CommonApplicationData\Evritra\Legion\Input\&lt;user name&gt;.
    /// </summary>
    public static class CommonPath
    {
        /// <summary>
        /// Full path of <paramref name="fileName"/> in the per-user data folder, or in its sub folder
        /// <paramref name="sub"/>; the folder is created when missing.
        /// </summary>
        public static string GetFilePath(string fileName, string sub = null)
        {
            string directory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Evritra", "Legion", "Input", Environment.UserName);
            if (!string.IsNullOrEmpty(sub))
            {
                directory = Path.Combine(directory, sub);
            }
            Directory.CreateDirectory(directory);
            return Path.Combine(directory, fileName);
        }
    }
}

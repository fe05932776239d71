using System;
using System.IO;
using System.Text;

namespace GarriTra.Util
{
    /// <summary>
    /// Writes the tray's log lines to Logs\GarriTra_yyyyMMdd.log beside the program. Never throws.
    /// </summary>
    public static class LogHelper
    {
        private static readonly object logLock = new object();

        /// <summary>
        /// Appends one time-stamped line; a failure to write is swallowed.
        /// </summary>
        public static void Log(string msg)
        {
            try
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, Environment.CurrentManagedThreadId, msg, Environment.NewLine);
                lock (logLock)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "GarriTra_" + DateTime.Now.ToString("yyyyMMdd") + ".log"), line, Encoding.UTF8);
                }
            }
            catch
            {
            }
        }
    }
}

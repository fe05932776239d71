using System;
using System.Diagnostics;
using System.IO;

namespace GarriTra.Util
{
    /// <summary>
    /// Starts helper programs of the suite.
    /// </summary>
    public static class SubProcessCreator
    {
        /// <summary>
        /// Starts exePath with the arguments in its own folder; true when the process was started.
        /// </summary>
        public static bool CreateProcess(string exePath, string arguments)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(exePath, arguments ?? string.Empty)
                {
                    UseShellExecute = false,
                    WorkingDirectory = Path.GetDirectoryName(exePath) ?? string.Empty,
                };
                using (Process process = Process.Start(startInfo))
                {
                    return process != null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log($"[SubProcessCreator] [CreateProcess] 启动进程失败：exe_path = {exePath}, ex = {ex.Message}");
                return false;
            }
        }
    }
}

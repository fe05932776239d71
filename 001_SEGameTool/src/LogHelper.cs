using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace SEGameTool
{
    /// <summary>
    /// Writes log lines to logs\SEGameTool.log beside the exe. Lines from any thread are queued and
    /// written in order by one background thread.
    /// </summary>
    public static class LogHelper
    {
        private static readonly BlockingCollection<string> queue = new BlockingCollection<string>();
        private static readonly string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", "SEGameTool.log");

        static LogHelper()
        {
            Thread writer = new Thread(WriteQueue);
            writer.IsBackground = true;
            writer.Start();
        }

        /// <summary>
        /// Queues one line, stamped with the current time.
        /// </summary>
        public static void WriteLog(string message)
        {
            queue.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message);
        }

        private static void WriteQueue()
        {
            foreach (string line in queue.GetConsumingEnumerable())
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(logPath));
                    File.AppendAllText(logPath, line + Environment.NewLine);
                }
                catch (Exception)
                {
                    // A line that cannot be written is dropped; logging never stops the tool.
                }
            }
        }
    }
}

/*
 * Holds the program's command-line arguments in one static list, plus the switch strings that
 * other code compares against it. The list starts empty. The setter replaces the whole list
 * reference rather than merging into it.
 */
using GarriTra.Util;
using Sentry;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows;
using System.Xml.Serialization;
using static GarriTra.Util.Utils;

namespace GarriTra
{
    /// <summary>
    /// Shared static state only: there are no instances, and every reader sees the same list.
    /// </summary>
    public class CommandLine
    {
        /// <summary>
        /// 主程序启动标识
        /// </summary>
        public const string CommandLineLzMainRunSwitch = "--lzmain";
        /// <summary>
        /// 是否关闭验签机制测试
        /// </summary>
        public const string CommandLineDisableVerifySignature = "--disable-verify-signature-test";

        /// <summary>
        /// 是否开启硬件信息变化日志
        /// </summary>
        public const string CommandLineEnableHardwareInfoChangedLog = "--enable-hardware-info-changed-log";

        /// <summary>
        /// 命令行参数
        /// </summary>
        public static List<string> CommandLineArgs
        {
            get
            {
                return commandLineArgs;
            }

            set
            {
                // Stores the given reference as is, so assigning null makes later reads return
                // null instead of the empty default list.
                commandLineArgs = value;
            }
        }

        //LZMain启动标识，如果包含，则认为是LZMain启动
        private static List<string> commandLineArgs = new List<string>();

    }
}

using EvritraOne.League;
using EvritraOne.League.LegacyAp;
using IxteTix.Properties;
using NLog;
using NLog.Targets;
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using Communication.Model;
using Communication;
using System.Diagnostics;
using NLog.Config;
namespace IxteTix
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public class App : Application
    {
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        // 定义标准输出句柄常量
        private const int STD_OUTPUT_HANDLE = -11;
        private const int MY_CODE_PAGE = 437;

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        static extern IntPtr GetStdHandle(int nStdHandle);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true,
            CallingConvention = CallingConvention.StdCall)]
        static extern int AllocConsole();  // 声明AllocConsole函数

        public string ConsoleApplicationOpen = "0";
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        public App():base()
        {
            WindowDPI.SetPerMonitorDPIAware();
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            
            string currentProcessName = Process.GetCurrentProcess().MainModule.FileName;
            DirectoryInfo directoryInfo = new DirectoryInfo(currentProcessName);
            DirectoryInfo parentDir = directoryInfo.Parent;
            string iniFilePath = parentDir.FullName + "\\config.ini";
            Console.WriteLine(iniFilePath);
            StringBuilder  returnValue = new StringBuilder(1024);
            GetPrivateProfileString("config", "console", "", returnValue, 1024, iniFilePath);
            if (returnValue.Length>0)
            {
                ConsoleApplicationOpen = returnValue.ToString();
                if (ConsoleApplicationOpen == "1")
                {
                    AllocConsole();
                    IntPtr stdHandle = GetStdHandle(STD_OUTPUT_HANDLE);
                    SafeFileHandle safeFileHandle = new SafeFileHandle(stdHandle, true);
                    FileStream fs = new FileStream(safeFileHandle, FileAccess.Write);
                    StreamWriter stdOutput = new StreamWriter(fs, Encoding.UTF8);
                    stdOutput.AutoFlush = true;
                    Console.SetOut(stdOutput);
                    Console.OutputEncoding = Encoding.UTF8;
                }
            }
            base.OnStartup(e);
            InitiateLogger();
            string version="";
            string versionDate = "";
            GetVersion(ref version, ref versionDate);
            _logger.Info("Engine version:" + versionDate);

            string versionSDK=GetSdkVersion();
            _logger.Info("SDK version:" + versionSDK);
            LeagueCommunication ic = LeagueCommunication.GetInstance();
            ic.Initilize(0);
            ic.OnReceiveConnectionRequest += Icomm_OnReceiveConnectionRequest;
            ic.OnReceiveDisConnectionRequest += Icomm_OnReceiveDisConnectionRequest;
            ic.StartGattServer();
            LegacyAp.Instance.emLegacyExist = LegacyAp.EmLegacyExist.LegacyAPExist_No;
            LegacyAp.Instance.WifiLegacyAPStart();
            LOEngineManager.Instance.Start();
        }

        private void Icomm_OnReceiveConnectionRequest(Communication.Model.ConnectionTask task)
        {
            Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                _logger.Info($"zhj OnReceiveConnectionRequest task = {task}");
                TransManager.Instance.isDisConnect = false;
                AppManager.Instance.PhoneToWindowPop(task, 0);
                LOEngineManager.Instance.SendConnectStatus(task);
            }));
        }

        private void Icomm_OnReceiveDisConnectionRequest(Communication.Model.ConnectionTask task)
        {
           
            Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (SearchDeviceWindow.GetInstance().GetSelectedShareEndUser() != null)
                { 
                    SearchDeviceWindow.GetInstance().GetSelectedShareEndUser().UserState = Communication.Model.EmUserUIState.InConnectEstablish;
                }
                TransManager.Instance.isDisConnect = true;
                TransManager.Instance.isAutoConnect = false;
                task.ConnectState = EmConnState.Disconnected;
                TransStateHolder.Instance.WorkState = EmWorkState.Idle;
                LOEngineManager.Instance.SendConnectStatus(task);

                _logger.Info($"zhj Icomm_OnReceiveDisConnectionRequest task = {task}");
            }));
        }
        private void GetVersion(ref string version, ref string versionDate)
        {
            version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            string Vmajor = Assembly.GetExecutingAssembly().GetName().Version.Major.ToString();
            string Vminor = Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString();
            string Vdate = Assembly.GetExecutingAssembly().GetName().Version.Build.ToString();
            string Vtime = Assembly.GetExecutingAssembly().GetName().Version.Revision.ToString();

            int vdat = Int32.Parse(Vdate);
            int vtim = Int32.Parse(Vtime);
            versionDate = Vmajor + "." + Vminor + "." + CalculateDate(vdat, vtim);
        }

        /// <summary>
        /// Vdate:=assemblyinfo1.Version.Build;
        /// Vtime:=assemblyinfo1.Version.Revision;
        /// </summary>
        public string GetSdkVersion()
        {

            //引用程序集
            Assembly ass = Assembly.LoadFrom("LOEngineSDK.dll");
            string Vmajor = ass.GetName().Version.Major.ToString();
            string Vminor = ass.GetName().Version.Minor.ToString();
            string Vdate = ass.GetName().Version.Build.ToString();
            string Vtime = ass.GetName().Version.Revision.ToString();

            int vdat = Int32.Parse(Vdate);
            int vtim = Int32.Parse(Vtime);
            string version = Vmajor + "." + Vminor + "." + CalculateDate(vdat, vtim);
            return version;
        }
        public string CalculateDate(int Vdate, int Vtime)
        {
            DateTime startTime = new DateTime(2000, 1, 1);
            startTime = startTime.AddDays(Vdate);
            startTime = startTime.AddSeconds(Vtime * 2);
            string date = startTime.ToString("yyMMdd");
            string time = startTime.ToString("HHmmss");
            string result = date + '.' + time;

            return result;
        }
        /// <summary>
        /// log输出设置
        /// </summary>
        private void InitiateLogger()
        {
            string assemblyPath = string.Empty;
            assemblyPath += ".\\logs\\";
            string logFilePath = assemblyPath + "Phone_log.txt";

            var config = new NLog.Config.LoggingConfiguration();
            var fileTarget = new FileTarget("logfile")
            {
                FileName = logFilePath,//本地路径
                Layout = "${longdate}|${threadid}|${level:uppercase=true}|${logger}|${message}"
            };

            fileTarget.Encoding = Encoding.UTF8;
            fileTarget.MaxArchiveFiles = 1;
            fileTarget.ArchiveAboveSize = 1024 * 1024 * 5;
            fileTarget.ArchiveNumbering = NLog.Targets.ArchiveNumberingMode.Rolling;
            fileTarget.KeepFileOpen = false;
            bool isdebug = false;
            // 编辑产品没有MSA服务，BLE会非常频繁发日志，导致生成很多小文件
            isdebug = true;
            if (isdebug)
            {
                fileTarget.MaxArchiveFiles = 2;
                fileTarget.ArchiveAboveSize = 1024 * 1024 * 5;
                config.AddRule(LogLevel.Debug, LogLevel.Fatal, fileTarget, "*");
            }
            else
            {
                config.AddRule(LogLevel.Info, LogLevel.Fatal, fileTarget, "*");
            }
            var consoleTarget = new ConsoleTarget("console");
            consoleTarget.Layout = "${longdate}|${threadid}|${level:uppercase=true}|${logger}|${message}";

            config.AddRule(LogLevel.Debug, LogLevel.Fatal, consoleTarget, "*");
            NLog.LogManager.Configuration = config;
        }

        /// <summary> 
        /// InitializeComponent
        /// 命名空间冲突：App类在WPF框架中的SW.App和用户定义的SW.App在编译时会产生冲突。
        /// 解决方案：原本在app.xaml中定义的Application类被替换成了自定义的class App : System.Windows.Application代码块，不再读取app.xaml文件内容。
        /// 替换了原本的Application类，相当于替换后的App类是有效类，执行时忽略了Application类中的通用代码。
        /// InitializeComponent()是由app.xaml生成的.g.cs文件内的com.sw.App类中定义，必须由Application类调用，通常位于Main函数调用入口处。
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            
            #line 5 "..\..\..\App.xaml"
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Application Entry Point.
        /// 由于App类被自定义函数替代了，就需要在创建App类时手动增加调用InitializeComponent()函数
        /// </summary>
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            IxteTix.App app = new IxteTix.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}

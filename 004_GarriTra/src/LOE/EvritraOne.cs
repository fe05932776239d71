/*
 * Bridges this application and the IxteTix.exe service process, which it starts through the
 * LOEngine SDK and talks to with JSON messages carrying type, action and extra fields. Init
 * subscribes to window messages from EvritraOneMessage and to changes of the IsLOEnable registry
 * switch, and when the switch is on it calls Start (which launches the engine and attaches
 * OnMessageReceived) and then asks for the connection state. Each incoming JSON string is handled
 * on a new thread, parsed, and routed to control or response handlers that drive PluginDll or
 * update currentConnectStatus. Outgoing methods re-check the support flag and the registry switch
 * before sending, and most also require the process to be running. currentConnectStatus is shared
 * by these threads; it gates hardware and mode forwarding and is the value returned for window
 * command 3.
 */
using LOEngineSDK;
using GarriTra.LOE.Model;
using GarriTra.Model;
using GarriTra.Plugin;
using GarriTra.Util;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Threading;
using System.Windows.Forms;

namespace GarriTra.LOE
{
    /// <summary>
    /// Used through the Instance singleton; the constructor is private.
    /// </summary>
    public class EvritraOne
    {
        /// <summary>
        /// Set once in the constructor; whether this file exists decides isSupportEvritraOne.
        /// </summary>
        private readonly string ixteTixExePath;
        /// <summary>
        /// Process name without the ".exe" extension, which is the form GetProcessesByName matches.
        /// </summary>
        private const string EvritraOneProcessName = "IxteTix";

        /// <summary>
        /// Decided once in the constructor and never changed, so an exe installed later is not
        /// picked up while this instance lives; almost every method returns early while it is
        /// false.
        /// </summary>
        private bool isSupportEvritraOne = false;
        /// <summary>
        /// Created in Init; its event delivers the window-message commands handled by
        /// EvritraOneMessage_EvritraOneMessageReceivedEvent.
        /// </summary>
        private EvritraOneMessage evritraOneMessage = null;

        /// <summary>
        /// Set to connecting by ShowDeviceList, to disconnected by Init, Stop, HideDeviceList and
        /// Disconnect, and to the parsed device state by HandGetConnectStatusData, which is the
        /// only place it can become connected.
        /// </summary>
        private ConnectStatus currentConnectStatus = ConnectStatus.disconnected;
        /// <summary>
        /// Numbering starts at 1, so disconnected = 1, connecting = 2, connected = 3; these
        /// integers are what window command 3 returns, and Enum.TryParse of a status string accepts
        /// either these numbers or the member names.
        /// </summary>
        private enum ConnectStatus
        {
            disconnected = 0x01, // 断开连接
            connecting,         // 连接中
            connected,          // 已连接
        }

        /// <summary>
        /// Members are written to the JSON "action" field by name via ToString and read back by
        /// name with Enum.TryParse, so renaming a member changes the wire format; the numeric
        /// values are not sent.
        /// </summary>
        public enum EvritraOneMessageAction
        {
            unknow = 0x00,
            show_device_list = 0x01,    // 发现
            hide_device_list = 0x02,
            get_connect_status = 0x03,  // 查询设备是否已连接
            disconnect_device = 0x04,   // 断开已连接的设备
            message = 0x05,
            device_status = 0x06,       // 发送硬件数据
            start_hardware_info=0x07,   // 启动轮询硬件数据
            stop_hardware_info=0x08,    // 停止轮询硬件数据
            change_mode=0x09,           // 修改模式命令
            mode_changed=0x0A,          // 模式被修改提示命令
            custom_data=0x0B,           // 自定义通知
            login_status=0x0C,          // 登录状态信息
        }

        /// <summary>
        /// Also sent and parsed by name; HandleReceivedDataThread only routes msg_control and
        /// msg_response, so incoming msg_request and unknow messages are dropped.
        /// </summary>
        private enum EvritraOneMessageType
        {
            unknow = 0x00,
            msg_control = 0x01, // 外设发到设备后，设备主动发出的命令
            msg_request = 0x02, // 设备向外设发的请求数据
            msg_response = 0x03,// 外设对设备请求数据的的相应数据
        }

        private EvritraOne()
        {
            // The path is InstallDir, then the version folder, then IxteTix\IxteTix.exe, resolved
            // at construction time.
            ixteTixExePath = Path.Combine(RegistryHelper.Instance.InstallDir, RegistryHelper.Instance.GetVersion(), @"IxteTix\IxteTix.exe");
            // The same IsLoeWorking reset is repeated in Stop.
            isSupportEvritraOne = IxteTixFileIsExists();

            // 清零 IsLoeWorking 的值
            using (RegistryKey subKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Evritra\LegionZone\", RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                // CreateSubKey opens the key or creates it; the value is only written when a key
                // object comes back.
                if (subKey != null)
                {
                    subKey.SetValue("IsLoeWorking", 0, RegistryValueKind.DWord);
                }
            }
        }

        private static EvritraOne instance = null;
        public static EvritraOne Instance
        {
            get
            {
                // The first access runs the constructor, including its file check and registry
                // write.
                if (instance == null)
                    instance = new EvritraOne();
                return instance;
            }
        }

        /// <summary>
        /// Static check that needs no instance, so it does not trigger the constructor's registry
        /// write; it rebuilds the same path and logs only when the file is found.
        /// </summary>
        public static bool IsSupported()
        {
            string evritraOneServicePath = Path.Combine(RegistryHelper.Instance.InstallDir, RegistryHelper.Instance.GetVersion(), @"IxteTix\IxteTix.exe");
            if (File.Exists(evritraOneServicePath))
            {
                LogHelper.Log("[EvritraOne] [IxteTixFileIsExists] 已找到 EvritraOne 服务文件，所以当前支持 EvritraOne 服务。");
                return true;
            }
            return false;
        }

        private bool IxteTixFileIsExists()
        {
            if (File.Exists(ixteTixExePath))
            {
                LogHelper.Log("[EvritraOne] [IxteTixFileIsExists] 已找到 EvritraOne 服务文件，所以当前支持 EvritraOne 服务。");
                return true;
            }
            LogHelper.Log("[EvritraOne] [IxteTixFileIsExists] 未找到 EvritraOne 服务文件，所以当前不支持 EvritraOne 服务。");
            return false;
        }

        /// <summary>
        /// Returns false without enumerating processes when unsupported; otherwise any process with
        /// this name counts, whoever started it.
        /// </summary>
        private bool EvritraOneProcessIsExists()
        {
            if (!isSupportEvritraOne)
                return false;

            // 当前对应的 exe 名称为 IxteTix.exe
            Process[] pArray = System.Diagnostics.Process.GetProcessesByName(EvritraOneProcessName);
            if (pArray.Length > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Order matters here: the IsLOEnable key is checked before it is read, the window-message
        /// handler is attached before Start, and the switch monitor is started last. Each call
        /// creates a new EvritraOneMessage and adds another IsLoEnableChanged handler.
        /// </summary>
        public void Init()
        {
            if (!isSupportEvritraOne)
            {
                // 当前系统不支持 EvritraOne
                return;
            }

            // 启动检查一下是否存在 IsLOEnable 的键值，防止用户手动删除掉了这个键值
            RegistryHelper.Instance.CheckIsLOEnableKey();

            // Starts from disconnected; only a later get_connect_status response can raise it to
            // connected.
            currentConnectStatus = ConnectStatus.disconnected;

            evritraOneMessage = new EvritraOneMessage();
            evritraOneMessage.EvritraOneMessageReceivedEvent += EvritraOneMessage_EvritraOneMessageReceivedEvent;

            if (RegistryHelper.Instance.GetIsLOEnable())
            {
                LogHelper.Log("[EvritraOne] [Init] 总开关 IsLOEnable 处于打开状态。");
                // Start gives the process 10 ms before GetDeviceStatus, which sends nothing if the
                // process is still not found.
                Start();
                GetDeviceStatus();
            }
            else
            {
                LogHelper.Log("[EvritraOne] [Init] 总开关 IsLOEnable 处于关闭状态。");
            }

            // After Init, switch changes are handled by Instance_IsLoEnableChanged instead of this
            // block.
            RegistryHelper.Instance.IsLoEnableChanged += Instance_IsLoEnableChanged;
            RegistryHelper.Instance.StartIsLoEnableMonitor();
        }

        /// <summary>
        /// Maps window-message commands: 1 opens the device list, 2 disconnects, 3 returns
        /// currentConnectStatus in m.Result; other command values do nothing. Because m is passed
        /// by ref, the result reaches the sender of command 3.
        /// </summary>
        private void EvritraOneMessage_EvritraOneMessageReceivedEvent(LZ_MSG_LENOVOONE_MESSAGE messageEventArgs, ref Message m)
        {
            if (!isSupportEvritraOne || !RegistryHelper.Instance.GetIsLOEnable())
            {
                return;
            }

            // Restarts the service on demand, then waits 100 ms on the calling thread before
            // handling the command.
            if (!EvritraOneProcessIsExists())
            {
                LogHelper.Log(string.Format("[EvritraOne] [EvritraOneMessage_EvritraOneMessageReceivedEvent] EvritraOne 服务未启动，先启动服务。"));
                Start();
                Thread.Sleep(100);
            }

            // Commands 1 and 2 send their messages on new threads so this handler returns at once;
            // m.Result is left unchanged for them.
            if (messageEventArgs.Command == 1)
            {
                LogHelper.Log(string.Format("[EvritraOne] [EvritraOneMessage_EvritraOneMessageReceivedEvent] 准备开始发送连接命令：data = {0}。", messageEventArgs.Command));

                // 另起线程，防止阻塞主线程
                new Thread(() => {
                    ShowDeviceList();
                }).Start();
            }
            else if (messageEventArgs.Command == 2)
            {
                LogHelper.Log(string.Format("[EvritraOne] [EvritraOneMessage_EvritraOneMessageReceivedEvent] 准备开始断开命令：data = {0}。", messageEventArgs.Command));

                // 另起线程，防止阻塞主线程
                new Thread(() => {                    
                    Disconnect();
                }).Start();
            }
            else if (messageEventArgs.Command == 3)
            {
                LogHelper.Log(string.Format("[EvritraOne] [EvritraOneMessage_EvritraOneMessageReceivedEvent] H5 正在获取当前连接状态：data = {0}, current_status = {1}。", messageEventArgs.Command, currentConnectStatus));
                // For example, while connecting the sender gets 2, and after a connected state
                // response it gets 3.
                m.Result = (IntPtr)(int)currentConnectStatus;
            }
        }

        /// <summary>
        /// The switch is re-read from the registry rather than from the event data. Turning it on
        /// only starts the service and does not send a status request as Init does.
        /// </summary>
        private void Instance_IsLoEnableChanged(object sender, EventArrivedEventArgs e)
        {
            if (RegistryHelper.Instance.GetIsLOEnable())
            {
                LogHelper.Log("[EvritraOne] [Init] 用户打开了 IsLOEnable 总开关。");
                Start();
                return;
            }
            LogHelper.Log("[EvritraOne] [Init] 用户关闭了 IsLOEnable 总开关。");
            Stop();
        }

        /// <summary>
        /// Static flag that limits the upgrade popup in HandCustomEvent to once; every Start sets
        /// it back to false, so the popup can appear once per start.
        /// </summary>
        private static bool m_isOldMobile_NoSupport_tips = false;

        private void Start()
        {
            if (!isSupportEvritraOne || !RegistryHelper.Instance.GetIsLOEnable())
            {
                return;
            }

            m_isOldMobile_NoSupport_tips = false;

            // When the process already exists this returns before the OnMessageReceived
            // subscription below.
            if (EvritraOneProcessIsExists())
            {
                LogHelper.Log("[EvritraOne] [Start] EvritraOne 服务已在运行中，不再重复启动。");
                return;
            }

            try
            {
                LogHelper.Log("[EvritraOne] [Start] 开始启动 EvritraOne 服务。");
                // The handler is attached before the engine starts, so messages sent during
                // start-up reach OnMessageReceived. Detached first, so it is attached only once.
                LOEngine.Instance.OnMessageReceived -= OnMessageReceived;
                // The removal just above makes this addition happen once, however many times Start
                // runs.
                LOEngine.Instance.OnMessageReceived += OnMessageReceived;
                LOEngine.Instance.Start(@"IxteTix\IxteTix.exe");
                System.Threading.Thread.Sleep(10);
                LogHelper.Log("[EvritraOne] [Start] 启动 EvritraOne 服务完成。");
            }
            catch (Exception e)
            {
                // Failures are only logged; callers cannot tell whether the engine started.
                LogHelper.Log("[EvritraOne] [Start] 启动 EvritraOne 服务异常：ex = " +e.Message);
            }
        }

        /// <summary>
        /// Unlike Start, this does not check IsLOEnable, so it still runs when the switch has just
        /// been turned off; IsLoeWorking is zeroed even when the process is not running.
        /// </summary>
        public void Stop()
        {
            if (!isSupportEvritraOne)
            {
                return;
            }

            // 清零 IsLoeWorking 的值
            using (RegistryKey subKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Evritra\LegionZone\", RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                if (subKey != null)
                {
                    subKey.SetValue("IsLoeWorking", 0, RegistryValueKind.DWord);
                }
            }

            if (EvritraOneProcessIsExists())
            {
                try
                {
                    LogHelper.Log("[EvritraOne] [Stop] 开始停止 EvritraOne 服务。");
                    // The status drops to disconnected before the engine stops.
                    currentConnectStatus = ConnectStatus.disconnected;
                    LOEngine.Instance.Stop();
                    // The handler is removed only on the path where the process was found running.
                    LOEngine.Instance.OnMessageReceived -= OnMessageReceived;
                    LogHelper.Log("[EvritraOne] [Start] 停止 EvritraOne 服务完成。");
                }
                catch (Exception e)
                {
                    LogHelper.Log("[EvritraOne] [Start] 停止 EvritraOne 服务异常：ex = " + e.Message);
                }

            }
            else
            {
                LogHelper.Log("[EvritraOne] [Stop]  EvritraOne 服务未在运行中。");
            }
        }

        /// <summary>
        /// Sets connecting before sending show_device_list as a msg_control with no extra; the
        /// device's later reply is what moves the status on.
        /// </summary>
        private void ShowDeviceList()
        {
            if (!isSupportEvritraOne || !RegistryHelper.Instance.GetIsLOEnable())
            {
                return;
            }

            // 服务未运行时先启动
            if (!EvritraOneProcessIsExists()) Start();

            try
            {
                currentConnectStatus = ConnectStatus.connecting;
                string msg = CreateMessageString<object>(EvritraOneMessageType.msg_control, EvritraOneMessageAction.show_device_list, null);
                // An empty string from serialization is logged and nothing is sent.
                if (!string.IsNullOrEmpty(msg))
                {
                    LOEngine.Instance.SendMessage(msg);
                    LogHelper.Log("[EvritraOne] [Connect] 向 EvritraOne 发送连接设备命令结束");
                }
                else
                {
                    LogHelper.Log("[EvritraOne] [Connect] 向 EvritraOne 发送连接设备命令失败，命令数据错误。");
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("[EvritraOne] [Connect] 向 EvritraOne 发送连接设备命令失败：ex = " + e.Message);
            }
        }

        /// <summary>
        /// 弹框上点击取消发送的断开命令
        /// </summary>
        private void HideDeviceList()
        {
            if (!isSupportEvritraOne || !RegistryHelper.Instance.GetIsLOEnable())
            {
                return;
            }

            try
            {
                // Hardware polling stops before the hide message. SendHardwareToEvritraOneDevice
                // also stops forwarding once the status leaves connected.
                PluginDll.Instance.StopEvritraOneData();
                currentConnectStatus = ConnectStatus.disconnected;
                string msg = CreateMessageString<object>(EvritraOneMessageType.msg_control, EvritraOneMessageAction.hide_device_list, null);
                if (!string.IsNullOrEmpty(msg))
                {
                    LOEngine.Instance.SendMessage(msg);
                    LogHelper.Log("[EvritraOne] [Disconnect] 向 EvritraOne 发送断开设备命令结束");
                }
                else
                {
                    LogHelper.Log("[EvritraOne] [Disconnect] 向 EvritraOne 发送断开设备命令失败，命令数据错误。");
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("[EvritraOne] [Disconnect] 向 EvritraOne 发送断开设备命令失败：ex = " + e.Message);
            }
        }

        /// <summary>
        /// Runs on a new thread started by window command 2.
        /// </summary>
        private void Disconnect()
        {
            if (!isSupportEvritraOne || !RegistryHelper.Instance.GetIsLOEnable())
            {
                return;
            }

            try
            {
                // Hardware polling is stopped and the status dropped before the disconnect
                // message, so SendHardwareToEvritraOneDevice stops forwarding even if that send
                // fails.
                PluginDll.Instance.StopEvritraOneData();
                currentConnectStatus = ConnectStatus.disconnected;
                string msg = CreateMessageString<object>(EvritraOneMessageType.msg_control, EvritraOneMessageAction.disconnect_device, null);
                if (!string.IsNullOrEmpty(msg))
                {
                    LOEngine.Instance.SendMessage(msg);
                    LogHelper.Log("[EvritraOne] [Disconnect] 向 EvritraOne 发送断开设备命令结束");
                }
                else
                {
                    LogHelper.Log("[EvritraOne] [Disconnect] 向 EvritraOne 发送断开设备命令失败，命令数据错误。");
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("[EvritraOne] [Disconnect] 向 EvritraOne 发送断开设备命令失败：ex = " + e.Message);
            }
        }

        /// <summary>
        /// 获取 EvritraOne 设备连接状态
        /// </summary>
        public void GetDeviceStatus() 
        {
            if (!isSupportEvritraOne || !RegistryHelper.Instance.GetIsLOEnable() || !EvritraOneProcessIsExists())
            {
                return;
            }

            string msg = CreateMessageString<object>(EvritraOneMessageType.msg_request, EvritraOneMessageAction.get_connect_status, null);
            try
            {
                if (!String.IsNullOrEmpty(msg))
                {
                    LOEngine.Instance.SendMessage(msg);
                    LogHelper.Log("[EvritraOne] [GetDeviceStatus] 向 EvritraOne 发送获取设备状态命令结束");
                }
                else
                {
                    LogHelper.Log("[EvritraOne] [GetDeviceStatus] 向 EvritraOne 发送获取设备状态命令失败，命令数据错误。");
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("[EvritraOne] [GetDeviceStatus] 向 EvritraOne 发送获取设备状态命令异常：ex = " + e.Message);
            }
        }

        /// <summary>
        /// Each message gets its own thread so the SDK callback returns quickly; messages arriving
        /// close together may therefore be handled in any order.
        /// </summary>
        private void OnMessageReceived(string msg)
        {
            LogHelper.Log("[EvritraOne] [OnMessageReceived] 接收到 EvritraOne 服务发来的数据：msg = " + msg);
            new Thread(HandleReceivedDataThread).Start(msg);
        }

        /// <summary>
        /// Pipeline: null or empty text is dropped, custom_data requests go to HandCustomEvent raw,
        /// everything else is parsed into a typed envelope, checked for code 0 and valid type and
        /// action names, and then routed by type.
        /// </summary>
        private void HandleReceivedDataThread(object o)
        {
            if (o == null)
            {
                return;
            }

            string jsonData = o.ToString();

            LogHelper.Log("[EvritraOne] [HandleReceivedDataThread] jsonData = " + jsonData);

            if (string.IsNullOrEmpty(jsonData))
            {
                LogHelper.Log("[EvritraOne] [HandleReceivedDataThread] 从 EvritraOne 服务接收到的 Json 字符串为空。");
                return;
            }
            
            // 因为 extra 对象可能为空，且呼吸灯模式中并没有使用这个字段，所以需要特殊处理一下
            if (jsonData.Contains("custom_data") && !jsonData.Contains("msg_response"))
            {
                LogHelper.Log("[EvritraOne] [HandleReceivedDataThread] start HandCustomEvent ...");
                HandCustomEvent(jsonData);
                return;
            }

            EvritraOneMessageInfo<EvritraOneMessageReceivedExtraData> messageInfo = 
                JsonHelper.StringToObject<EvritraOneMessageInfo<EvritraOneMessageReceivedExtraData>>(jsonData);

            if (messageInfo == null)
            {
                LogHelper.Log("[EvritraOne] [HandleReceivedDataThread] 从 EvritraOne 服务接收到的 Json 字符串转换成的对象为空：jsonData = " + jsonData);
                return;
            }

            // Any non-zero result code drops the message before type or action are looked at.
            if (messageInfo.code != 0)
            {
                LogHelper.Log(string.Format("[EvritraOne] [HandleReceivedDataThread] 从 EvritraOne 服务接收到的 result_code 不等于0：result_code = {0}, jsonData = {1}", messageInfo.code, jsonData));
                return;
            }

            // Enum.TryParse accepts member names and also numeric strings.
            if (Enum.TryParse(messageInfo.type, out EvritraOneMessageType messageType) == false)
            {
                LogHelper.Log("[EvritraOne] [HandleReceivedDataThread] 从 EvritraOne 服务接收到的数据 type 不正确，不做处理：type = " + messageInfo.type);
                return;
            }

            if (Enum.TryParse(messageInfo.action, out EvritraOneMessageAction messageAction) == false)
            {
                LogHelper.Log("[EvritraOne] [HandleReceivedDataThread] 从 EvritraOne 服务接收到的数据 action 不正确，不做处理：type = " + messageInfo.action);
                return;
            }

            // Only control and response types lead anywhere; a parsed msg_request is ignored.
            if (messageType == EvritraOneMessageType.msg_control)
            {
                HandleControlData(messageType, messageAction, messageInfo.extra);
            }
            else if (messageType == EvritraOneMessageType.msg_response)
            {
                HandleResponseData(messageType, messageAction, messageInfo.extra);
            }
        }

        /// <summary>
        /// Control actions from the device: start_hardware_info and stop_hardware_info toggle
        /// PluginDll polling, and change_mode forwards extra.smart_mode; any other action is
        /// ignored. Only change_mode needs extra.
        /// </summary>
        private void HandleControlData(EvritraOneMessageType messageType, EvritraOneMessageAction messageAction, EvritraOneMessageReceivedExtraData extra)
        {
            switch (messageAction)
            {
                case EvritraOneMessageAction.start_hardware_info:
                    PluginDll.Instance.StartEvritraOneData();
                    break;
                case EvritraOneMessageAction.stop_hardware_info:
                    PluginDll.Instance.StopEvritraOneData();
                    break;
                case EvritraOneMessageAction.change_mode:
                    if (extra == null)
                    {
                        LogHelper.Log(string.Format("[EvritraOne] [HandleControlData] 从 EvritraOne 服务接收到的 extra 不正确，不做处理：message_type = {0}, message_action = {1}", messageType, messageAction));
                    }
                    else
                    {
                        LogHelper.Log(string.Format("[EvritraOne] [HandleControlData] 从 EvritraOne 服务接收切换模式命令，准备修改模式：new_mode = {0}", extra.smart_mode));

                        // 通过 EvritraOne 设备端修改模式
                        PluginDll.Instance.ChangeMode(ChangeModeSenderType.EvritraOneDevice, extra.smart_mode);                       
                    }
                    break;
            }
        }

        /// <summary>
        /// A response without extra is dropped, and get_connect_status is the only response action
        /// acted on.
        /// </summary>
        private void HandleResponseData(EvritraOneMessageType messageType, EvritraOneMessageAction messageAction, EvritraOneMessageReceivedExtraData extra)
        {
            if (extra == null)
            {
                LogHelper.Log(string.Format("[EvritraOne] [HandleResponseData] 从 EvritraOne 服务接收到的 extra 不正确，不做处理：message_type = {0}, message_action = {1}", messageType, messageAction));
                return;
            }

            if (messageAction == EvritraOneMessageAction.get_connect_status)
            {
                HandGetConnectStatusData(extra);
            }
        }

        /// <summary>
        /// When the plugin reports it could not handle the custom data, a fixed popup payload is
        /// sent once; the flag is set after every failure, so later failures stay silent until
        /// Start clears it.
        /// </summary>
        private void HandCustomEvent(string info)
        {
            if (!PluginDll.Instance.CallCustomDataRequest(info))
            {
                if (!m_isOldMobile_NoSupport_tips)
                {
                    string json = "{\"style_id\":1, \"action\":\"\", \"button_text\":\"\", \"logo_id\":1, \"title\":\"新消息提示\", \"content\":\"请升级手机APP版本！\", \"duration\":10000}";
                    // The JSON literal above is passed unchanged as the popup payload.
                    PluginDlls.Instance.PluginDllNotify_Callback("PluginProxyLZSpeeding", PluginNotifyCategory.Popup, json);
                }
                m_isOldMobile_NoSupport_tips = true;
            }
        }

        /// <summary>
        /// A state that parses as connected or connecting stores the device name d_name; any other
        /// parsed state clears it. When parsing fails, the status drops to disconnected and the
        /// name is cleared without sending the login status notification.
        /// </summary>
        private void HandGetConnectStatusData(EvritraOneMessageReceivedExtraData extra)
        {
            if (Enum.TryParse(extra.state, out ConnectStatus connectStatus))
            {
                currentConnectStatus = connectStatus;

                if (currentConnectStatus == ConnectStatus.connected || currentConnectStatus == ConnectStatus.connecting)
                {
                    RegistryHelper.Instance.SetLODeviceName(extra.d_name);
                }
                else
                { 
                    RegistryHelper.Instance.SetLODeviceName("");
                }                   

                // 通知登录状态变化
                PluginDll.Instance.NotifyLidLoginStatus();

                LogHelper.Log(string.Format("[EvritraOne] [HandGetConnectStatusData] 解析 EvritraOne 设备状态成功：currentConnectStatus = {0}", currentConnectStatus));
            }
            else
            {
                currentConnectStatus = ConnectStatus.disconnected;
                RegistryHelper.Instance.SetLODeviceName("");
                LogHelper.Log(string.Format("[EvritraOne] [HandGetConnectStatusData] 解析 EvritraOne 设备状态失败，当前是未知状态，将设置成未连接状态：currentConnectStatus = {0}", currentConnectStatus));
            }
        }

        /// <summary>
        /// Called with JSON from PluginDll; data is dropped silently unless the service runs and
        /// the status is exactly connected. The text is parsed into HardwareDataSendExtraData and
        /// re-wrapped as the extra of a msg_response device_status message.
        /// </summary>
        public void SendHardwareToEvritraOneDevice(string data)
        {
            if (!isSupportEvritraOne || !RegistryHelper.Instance.GetIsLOEnable() || !EvritraOneProcessIsExists() || currentConnectStatus != ConnectStatus.connected)
            {
                return;
            }

            HardwareDataSendExtraData hardwareDataSendExtraData = JsonHelper.StringToObject<HardwareDataSendExtraData>(data);
            if (hardwareDataSendExtraData == null)
            {
                LogHelper.Log("[EvritraOne] [SendHardwareToEvritraOneDevice] 解析从 PluginDll 接收到的实时数据错误：data = " + data);
                return;
            }
            
            try
            {
                // Unlike the other senders, this path has no empty-string check before
                // SendMessage.
                string msg = CreateMessageString(EvritraOneMessageType.msg_response, EvritraOneMessageAction.device_status, hardwareDataSendExtraData);

                LOEngine.Instance.SendMessage(msg);

                LogHelper.Log("[EvritraOne] [SendHardwareToEvritraOneDevice] 向 EvritraOne 发送实时硬件数据结束：data = " + msg);
            }
            catch (Exception e)
            {
                LogHelper.Log("[EvritraOne] [SendHardwareToEvritraOneDevice] 向 EvritraOne 发送实时数据失败：ex = " + e.Message);
            }
        }

        /// <summary>
        /// Sends the numeric value of mode as smart_mode in a msg_response mode_changed message,
        /// and only while connected.
        /// </summary>
        public void OnGameModeChanged(GameMode mode)
        {
            if (!isSupportEvritraOne || !RegistryHelper.Instance.GetIsLOEnable() || !EvritraOneProcessIsExists())
            {
                return;
            }
            
            if (currentConnectStatus != ConnectStatus.connected)
            {
                // 未连接时，不通知 EvritraOne 设备端
                return;
            }
            LogHelper.Log(string.Format("[EvritraOne] [OnGameModeChanged] 向 EvritraOne 发送模式改变通知：new_mode = {0}", mode));
            ModeChangedExtraData extraData = new ModeChangedExtraData { smart_mode = (int)mode };
            string msg = CreateMessageString(EvritraOneMessageType.msg_response, EvritraOneMessageAction.mode_changed, extraData);
            try
            {
                if (!string.IsNullOrEmpty(msg))
                {
                    LOEngine.Instance.SendMessage(msg);
                    LogHelper.Log(string.Format("[EvritraOne] [OnGameModeChanged] 向 EvritraOne 发送模式改变通知结束：new_mode = {0}", mode));
                }
                else
                {
                    LogHelper.Log("[EvritraOne] [OnGameModeChanged] 向 EvritraOne 发送模式改变通知失败，命令数据错误。");
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("[EvritraOne] [OnGameModeChanged] 向 EvritraOne 发送模式改变通知异常：ex = " + e.Message);
            }
        }

        /// <summary>
        /// Applies the same four conditions as SendHardwareToEvritraOneDevice, so true means
        /// hardware data would be forwarded right now; the status is logged before the checks.
        /// </summary>
        public bool GetEvritraOneIsConnect()
        {
            LogHelper.Log(string.Format("[EvritraOne] [GetEvritraOneIsConnect]  currentConnectStatus = {0}", currentConnectStatus));

            if (!isSupportEvritraOne || !RegistryHelper.Instance.GetIsLOEnable() || !EvritraOneProcessIsExists() || currentConnectStatus != ConnectStatus.connected)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds but does not send a msg_response with the given action, wrapping msg as
        /// extra.message through the custom envelope.
        /// </summary>
        public string GetStandardMessage(string msg, EvritraOneMessageAction action)
        {
            CustomExtraData customExtraData = new CustomExtraData { message = msg };
            string resMsg = CreateCustomMessageString<CustomExtraData>(EvritraOneMessageType.msg_response, action, customExtraData);
            return resMsg;
        }

        #region JsonString

        /// <summary>
        /// Differs from CreateMessageString only in the envelope class; type and action are written
        /// by name. A null data leaves extra at the envelope's default.
        /// </summary>
        private string CreateCustomMessageString<T>(EvritraOneMessageType type, EvritraOneMessageAction action, T data)
        {
            EvritraOneCustomMessageInfo<T> customMessageInfo = new EvritraOneCustomMessageInfo<T>();
            customMessageInfo.type = type.ToString();
            customMessageInfo.action = action.ToString();
            if (data != null)
            {
                customMessageInfo.extra = data;
            }

            string jsonStr = JsonHelper.ObjectToString(customMessageInfo);
            return jsonStr;
        }

        /// <summary>
        /// Shared builder for every outgoing message except GetStandardMessage; callers pass null
        /// for messages that have no extra.
        /// </summary>
        private string CreateMessageString<T>(EvritraOneMessageType type, EvritraOneMessageAction action, T data)
        {
            EvritraOneMessageInfo<T> messageInfo = new EvritraOneMessageInfo<T>();
            messageInfo.type = type.ToString();
            messageInfo.action = action.ToString();
            if (data != null)
            {
                messageInfo.extra = data;
            }

            string jsonStr = JsonHelper.ObjectToString(messageInfo);
            return jsonStr;
        }
        #endregion
    }
}

using System;
using System.IO;
using System.Management;
using Microsoft.Win32;

namespace GarriTra.Util
{
    /// <summary>
    /// The tray's settings in HKLM\SOFTWARE\Evritra\LegionZone (the key EvritraOne writes IsLoeWorking into).
    /// A value that is missing or cannot be read gives its default.
    /// </summary>
    public class RegistryHelper
    {
        private const string KeyPath = @"SOFTWARE\Evritra\LegionZone";
        private const string IsLOEnableName = "IsLOEnable";

        private static RegistryHelper instance;
        private ManagementEventWatcher isLoEnableWatcher;

        /// <summary>
        /// Raised by the WMI registry watcher when IsLOEnable changes.
        /// </summary>
        public event EventArrivedEventHandler IsLoEnableChanged;

        private RegistryHelper()
        {
        }

        /// <summary>
        /// The shared instance.
        /// </summary>
        public static RegistryHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RegistryHelper();
                }
                return instance;
            }
        }

        /// <summary>
        /// Install folder (value InstallDir); without it, the folder above the program's versioned folder.
        /// </summary>
        public string InstallDir
        {
            get
            {
                string dir = GetString("InstallDir");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.GetDirectoryName(Utils.GetBasePath().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)) ?? Utils.GetBasePath();
                }
                return dir;
            }
        }

        /// <summary>
        /// Channel id handed to analytics (value SupplyID).
        /// </summary>
        public string SupplyID
        {
            get { return GetString("SupplyID") ?? string.Empty; }
        }

        /// <summary>
        /// Installed version (value Version); without it, the name of the program's own (versioned) folder.
        /// </summary>
        public string GetVersion()
        {
            string version = GetString("Version");
            if (string.IsNullOrEmpty(version))
            {
                version = Path.GetFileName(Utils.GetBasePath().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            }
            return version;
        }

        /// <summary>
        /// Creates IsLOEnable (off) when it is missing, so the watcher has a value to watch.
        /// </summary>
        public void CheckIsLOEnableKey()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    if (key != null && key.GetValue(IsLOEnableName) == null)
                    {
                        key.SetValue(IsLOEnableName, 0, RegistryValueKind.DWord);
                        LogHelper.Log("[RegistryHelper] [CheckIsLOEnableKey] 未找到 IsLOEnable，已创建。");
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("[RegistryHelper] [CheckIsLOEnableKey] ex = " + ex.Message);
            }
        }

        /// <summary>
        /// The EvritraOne master switch.
        /// </summary>
        public bool GetIsLOEnable()
        {
            return GetRegistryIntDataForKey(IsLOEnableName) == 1;
        }

        /// <summary>
        /// Watches IsLOEnable through WMI and raises IsLoEnableChanged on each change.
        /// </summary>
        public void StartIsLoEnableMonitor()
        {
            try
            {
                if (isLoEnableWatcher != null)
                {
                    return;
                }
                // A 32-bit process on 64-bit Windows reads and writes the WOW6432Node view of HKLM\SOFTWARE.
                string path = Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess ? @"SOFTWARE\WOW6432Node\Evritra\LegionZone" : KeyPath;
                WqlEventQuery query = new WqlEventQuery(string.Format(
                    "SELECT * FROM RegistryValueChangeEvent WHERE Hive='HKEY_LOCAL_MACHINE' AND KeyPath='{0}' AND ValueName='{1}'",
                    path.Replace(@"\", @"\\"), IsLOEnableName));
                isLoEnableWatcher = new ManagementEventWatcher(query);
                isLoEnableWatcher.EventArrived += (sender, e) => IsLoEnableChanged?.Invoke(sender, e);
                isLoEnableWatcher.Start();
            }
            catch (Exception ex)
            {
                isLoEnableWatcher = null;
                LogHelper.Log("[RegistryHelper] [StartIsLoEnableMonitor] ex = " + ex.Message);
            }
        }

        /// <summary>
        /// Name of the connected EvritraOne device ("" when none).
        /// </summary>
        public void SetLODeviceName(string name)
        {
            SetValue("LODeviceName", name ?? string.Empty, RegistryValueKind.String);
        }

        /// <summary>
        /// Stored peripheral state (JSON).
        /// </summary>
        public string GetExternalDeviceData()
        {
            return GetString("ExternalDeviceData");
        }

        /// <summary>
        /// Stores the peripheral state (JSON).
        /// </summary>
        public void SetExternalDeviceData(string data)
        {
            SetValue("ExternalDeviceData", data ?? string.Empty, RegistryValueKind.String);
        }

        /// <summary>
        /// Game boost switch (BW_GamingBoost).
        /// </summary>
        public bool GetIsGamingBoost()
        {
            return GetRegistryIntDataForKey("BW_GamingBoost") == 1;
        }

        /// <summary>
        /// OC mode switch (OCSwitch).
        /// </summary>
        public bool GetIsPerformOCMode()
        {
            return GetRegistryIntDataForKey("OCSwitch") == 1;
        }

        /// <summary>
        /// Auto-start switch of the tray (GarriTraAutoRun).
        /// </summary>
        public bool GetIsGarriTraAutoRun()
        {
            return GetRegistryIntDataForKey("GarriTraAutoRun") == 1;
        }

        /// <summary>
        /// Performance monitor switch (LZGamingViewer).
        /// </summary>
        public bool GetIsPerformMonitor()
        {
            return GetRegistryIntDataForKey("LZGamingViewer") == 1;
        }

        /// <summary>
        /// Anti-mistouch switch (AntiMistouch).
        /// </summary>
        public bool GetIsMisTouch()
        {
            return GetRegistryIntDataForKey("AntiMistouch") == 1;
        }

        /// <summary>
        /// True when the user left the user experience plan (QuitUEPlan), which turns analytics off.
        /// </summary>
        public bool GetIsQuitUEPlan()
        {
            return GetRegistryIntDataForKey("QuitUEPlan") == 1;
        }

        /// <summary>
        /// A DWORD value of the key; 0 when missing or unreadable.
        /// </summary>
        public int GetRegistryIntDataForKey(string name)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(KeyPath))
                {
                    object value = key?.GetValue(name);
                    return value == null ? 0 : Convert.ToInt32(value);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log($"[RegistryHelper] [GetRegistryIntDataForKey] name = {name}, ex = {ex.Message}");
                return 0;
            }
        }

        /// <summary>
        /// Writes a DWORD value of the key.
        /// </summary>
        public void SetRegistryIntDataForKey(string name, int value)
        {
            SetValue(name, value, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Folder of legion_hid.exe (LACPath).
        /// </summary>
        public string GetLACPath()
        {
            return GetString("LACPath") ?? string.Empty;
        }

        private string GetString(string name)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(KeyPath))
                {
                    return key?.GetValue(name) as string;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log($"[RegistryHelper] [GetString] name = {name}, ex = {ex.Message}");
                return null;
            }
        }

        private void SetValue(string name, object value, RegistryValueKind kind)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    key?.SetValue(name, value, kind);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log($"[RegistryHelper] [SetValue] name = {name}, ex = {ex.Message}");
            }
        }
    }
}

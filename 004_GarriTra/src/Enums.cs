/*
 * Defines the enumerations shared by the program's modes, devices, message kinds and launch
 * sources, all with explicit values. Several sets leave gaps in their numbering, so a raw integer
 * cast to one of them may not match any named member.
 */
namespace GarriTra
{
    public enum ChangeModeSenderType
    {
        PluginDll = 0,
        Tray = 1,
        TrayRecovery = 2,
        Toolkit = 3,
        EvritraOneDevice = 4,
    }

    public enum ExternalDeviceAction
    {
        Init = 0,
        RealTime = 1,
        Local = 2,
        Unknow = 3,
    }

    public enum ExternalDeviceStatus
    {
        Out = 0,
        In = 1,
        Unknow = 2,
    }

    public enum ExternalDeviceType
    {
        Mouse = 0,
        Keyboard = 1,
        Unknow = 2,
    }

    public enum GameMode
    {
        /// <summary>
        /// Extreme (224) and Customize (255) lie far above Beast (3), so a range test from Quiet to
        /// Beast leaves them out.
        /// </summary>
        Unknow = 0,
        Quiet = 1,
        Balance = 2,
        Beast = 3,
        Extreme = 224,
        Customize = 255,
    }

    public enum LACInstallStatus
    {
        Notify = 0,
        Installing = 1,
        Complete = 2,
        Installed = 3,
    }

    public enum LegionZoneFromType
    {
        desktop = 0,
        taskbar = 1,
        startmenu = 2,
        tray = 3,
        fBackPopup = 4,
        ftPushPopup = 5,
        ftPushPopup_setting = 6,
        perfMPopup = 7,
        communityPushPopup = 8,
        perfMPopup_setting = 9,
        unknow = 10,
    }

    public enum MType
    {
        NB = 0,
        DT = 1,
    }

    internal enum MessageType
    {
        /// <summary>
        /// The values run in a block from 1 to 14, then jump to 50 and 99.
        /// </summary>
        LZ_MESSAGE_BEGIN = 0,
        LZ_MESSAGE_HOOK_START = 1,
        LZ_MESSAGE_INFOBAR_SHOWED = 2,
        LZ_MESSAGE_INFOBAR_HIDED = 3,
        LZ_MESSAGE_DEVICE_INFO = 4,
        LZ_MESSAGE_NOTIFY_GAME_MODE = 5,
        LZ_MESSAGE_CHANGE_GAME_MODE = 6,
        LZ_MESSAGE_CLEAN_MEMORY = 7,
        LZ_MESSAGE_MEMORY_CLEANED = 8,
        LZ_MESSAGE_IMAGE_SNAPED = 9,
        LZ_MESSAGE_TRAY_EXITED = 10,
        LZ_MESSAGE_SAVEIMAGE_RESULT = 11,
        LZ_MESSAGE_GET_GAMEMODES = 12,
        LZ_MESSAGE_GET_GAMEMODES_RESULT = 13,
        LZ_MESSAGE_REPORT = 14,
        LZ_LENOVOONE_MESSAGE = 50,
        LZ_MESSAGE_SELF_RUN_LZMAIN = 99,
        /// <summary>
        /// LZ_MESSAGE_END and LZ_MESSAGE_COUNT are both 100, so ToString or Enum.GetName on 100 may
        /// return either name.
        /// </summary>
        LZ_MESSAGE_END = 100,
        LZ_MESSAGE_COUNT = 100,
    }

    public enum PowerMode
    {
        Unknow = 0,
        AC = 1,
        DC = 2,
    }

    public enum SmartFanMode
    {
        /// <summary>
        /// The values skip 3: ThermalMode_3 is 2 and ThermalMode_4 is 4, so casting 3 gives an
        /// unnamed value that Enum.IsDefined rejects.
        /// </summary>
        ThermalMode_1 = 0,
        ThermalMode_2 = 1,
        ThermalMode_3 = 2,
        ThermalMode_4 = 4,
        ThermalMode_5 = 5,
    }
}

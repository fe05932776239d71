/*
 * Declares the callback and event signatures used across the program. Most game events take a
 * sender plus a typed data object. The in-game message delegates take a MessageEventArgs, some of
 * them generic over a message struct from the model namespace. One callback is marked for native
 * callers.
 */
using GarriTra.Model;
using System.Runtime.InteropServices;

namespace GarriTra
{
    public delegate void ExitMessageDelegate();

    public delegate void FromSelfMessageDelegate(MessageEventArgs<LZ_MSG_SELF_RUN_LZMAIN> messageEventArgs);

    public delegate void GameACPDBatteryModeChangedDelegate(object sender, GameACPDModeChangedReceivedData acpdMode);

    public delegate void GameBatteryModeChangedDelegate(object sender, GameBatteryModeChangedReceivedData batteryMode);

    public delegate void GameCleanMemoryCompletedDelegate(object sender, GameCleanMemoryCompletedReceivedData clearMemory);

    public delegate void GameEndShowBallDelegate(object sender, GameEndShowBallReceivedData data);

    public delegate void GameEndedDelegate(object sender, GameInfo gameInfo);

    public delegate void GameExceptionExitDelegate(object sender);

    public delegate void GameExternalDeviceChangedDelegate(object sender, GameExternalDeviceChangedReceivedData externalDeviceInfo);

    public delegate void GameHardwareInfoChangedDelegate(object sender, GameHardwareInfoChangedReceivedData hardwareInfo);

    public delegate void GameInjectChangeDelegate(object sender, InjectChangeInfo injectInfo);

    /// <summary>
    /// The generic argument names the struct carried by this message, here the target mode request.
    /// </summary>
    public delegate void GameInsideChangeGameModeDelegate(MessageEventArgs<LZ_MSG_CHANGE_MODE> messageEventArgs);

    public delegate void GameInsideCleanMemoryDelegate(MessageEventArgs messageEventArgs);

    public delegate void GameInsideHookStartDelegate(MessageEventArgs<LZ_MSG_HOOK_START> messageEventArgs);

    public delegate void GameInsideImageSnapedDelegate(MessageEventArgs<LZ_MSG_IMAGE_SNAPED> messageEventArgs);

    public delegate void GameInsideInfobarHidedDelegate(MessageEventArgs messageEventArgs);

    public delegate void GameInsideInfobarShowedDelegate(MessageEventArgs messageEventArgs);

    public delegate void GameInsideReportDelegate(MessageEventArgs<LZ_MSG_REPORT> messageEventArgs);

    /// <summary>
    /// senderType records which component asked for the change, using the ChangeModeSenderType
    /// values.
    /// </summary>
    public delegate void GameModeChangedDelegate(object sender, GameMode newMode, ChangeModeSenderType senderType);

    public delegate void GameStartedDelegate(object sender, GameInfo gameInfo);

    /// <summary>
    /// Cdecl lets native code call this delegate through a function pointer. The delegate instance
    /// must stay referenced for as long as native code holds that pointer, or the garbage collector
    /// may reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void PluginNotifyCallback(string pszCategory, string pszInputJson);
}

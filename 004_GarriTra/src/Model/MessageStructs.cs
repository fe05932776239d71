/*
 * Gives the sequential value-type layouts of message payloads passed through marshaling. Arrays
 * and strings use fixed inline sizes, so each struct has a constant marshaled size.
 */
using System;
using System.Runtime.InteropServices;

namespace GarriTra.Model
{
    /// <summary>
    /// The fields follow the order of the Win32 COPYDATASTRUCT: a tag, a byte count, then a pointer
    /// to the data.
    /// </summary>
    public struct CopyDataStruct
    {
        public int dwData;
        public int cbData;
        public IntPtr lpData;
    }

    public struct LZ_MSG_CHANGE_MODE
    {
        public int TargetGameMode;
    }

    public struct LZ_MSG_CLEAN_RESULT
    {
        public int CleanedMemory;
        public int Dram;
    }

    public struct LZ_MSG_DEVICE_INFO
    {
        public int CpuPercent;
        public int CpuFreq;
        public int CpuFreqMax;
        public int CpuTemperature;
        public int cpu_fan_rpm;
        public int cpu_fan_rpm_max;
        public int cpu_power;
        public int GpuPrecent;
        public int GpuFreq;
        public int GpuFreqMax;
        public int GpuTemperature;
        public int gpu_fan_rpm;
        public int gpu_fan_rpm_max;
        public int gpu_power;
        public int gpu_mem_usage;
        public int Power;
        public int PowerMode;
        public int Dram;
        public int dram_freq;
    }

    public struct LZ_MSG_GAMEMODES_RESULT
    {
        public int mode_size;
        /// <summary>
        /// Marshal.StructureToPtr requires this array to hold exactly 5 elements. mode_size sits
        /// beside it as a separate count.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public int[] modes;
    }

    public struct LZ_MSG_GAME_MODE
    {
        public int CurGameMode;
    }

    public struct LZ_MSG_HOOK_START
    {
        /// <summary>
        /// ByValTStr reserves 128 characters including the terminator, so at most 127 characters
        /// pass and longer text is truncated.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string GpuDesc;
        public uint GpuVendorId;
        public uint GpuDeviceId;
        public uint ProcessId;
    }

    public struct LZ_MSG_IMAGE_SNAPED
    {
        public int DataLength;
        /// <summary>
        /// The array must have exactly 2048 elements when marshaled to native memory. DataLength is
        /// a separate field.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public byte[] ImagePath;
    }

    public struct LZ_MSG_LENOVOONE_MESSAGE
    {
        public int Command;
    }

    public struct LZ_MSG_REPORT
    {
        public int DataLength;
        /// <summary>
        /// The same exact-length rule holds here with 4096 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public byte[] Data;
    }

    public struct LZ_MSG_SAVEIMAGE_RESULT
    {
        public int Result;
    }

    public struct LZ_MSG_SELF_RUN_LZMAIN
    {
        /// <summary>
        /// The fixed 2048-character buffer includes the terminator, so longer strings are cut
        /// short.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
        public string Data;
    }
}

using System;
using System.IO;
using System.Runtime.InteropServices;

namespace GarriTra.Util
{
    /// <summary>
    /// Authenticode check (WinVerifyTrust) of a file before it is loaded or launched.
    /// </summary>
    public static class VerifySignature
    {
        private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
        private const uint WTD_UI_NONE = 2;
        private const uint WTD_REVOKE_NONE = 0;
        private const uint WTD_CHOICE_FILE = 1;
        private const uint WTD_STATEACTION_IGNORE = 0;

        [StructLayout(LayoutKind.Sequential)]
        private struct WINTRUST_FILE_INFO
        {
            public uint cbStruct;
            public IntPtr pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WINTRUST_DATA
        {
            public uint cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public uint dwUIChoice;
            public uint fdwRevocationChecks;
            public uint dwUnionChoice;
            public IntPtr pFile;
            public uint dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public uint dwProvFlags;
            public uint dwUIContext;
            public IntPtr pSignatureSettings;
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WINTRUST_DATA pWVTData);

        /// <summary>
        /// True when the file (relative paths from the program's folder) carries a valid signature, or when the
        /// test switch --disable-verify-signature-test was given.
        /// </summary>
        public static bool Verify(string filePath)
        {
            if (CommandLine.CommandLineArgs != null && CommandLine.CommandLineArgs.Contains(CommandLine.CommandLineDisableVerifySignature))
            {
                return true;
            }

            IntPtr pathPtr = IntPtr.Zero;
            IntPtr filePtr = IntPtr.Zero;
            try
            {
                string fullPath = Path.IsPathRooted(filePath) ? filePath : Path.Combine(Utils.GetBasePath(), filePath);
                if (!File.Exists(fullPath))
                {
                    LogHelper.Log("[VerifySignature] [Verify] 文件不存在：file_path = " + fullPath);
                    return false;
                }

                pathPtr = Marshal.StringToCoTaskMemUni(fullPath);
                WINTRUST_FILE_INFO fileInfo = new WINTRUST_FILE_INFO
                {
                    cbStruct = (uint)Marshal.SizeOf<WINTRUST_FILE_INFO>(),
                    pcwszFilePath = pathPtr,
                };
                filePtr = Marshal.AllocCoTaskMem(Marshal.SizeOf<WINTRUST_FILE_INFO>());
                Marshal.StructureToPtr(fileInfo, filePtr, false);
                WINTRUST_DATA data = new WINTRUST_DATA
                {
                    cbStruct = (uint)Marshal.SizeOf<WINTRUST_DATA>(),
                    dwUIChoice = WTD_UI_NONE,
                    fdwRevocationChecks = WTD_REVOKE_NONE,
                    dwUnionChoice = WTD_CHOICE_FILE,
                    pFile = filePtr,
                    dwStateAction = WTD_STATEACTION_IGNORE,
                };
                int result = WinVerifyTrust(IntPtr.Zero, WINTRUST_ACTION_GENERIC_VERIFY_V2, ref data);
                if (result != 0)
                {
                    LogHelper.Log($"[VerifySignature] [Verify] 签名无效：file_path = {fullPath}, result = 0x{result:X8}");
                }
                return result == 0;
            }
            catch (Exception ex)
            {
                LogHelper.Log($"[VerifySignature] [Verify] 验证签名异常：file_path = {filePath}, ex = {ex.Message}");
                return false;
            }
            finally
            {
                if (filePtr != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(filePtr);
                }
                if (pathPtr != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pathPtr);
                }
            }
        }
    }
}

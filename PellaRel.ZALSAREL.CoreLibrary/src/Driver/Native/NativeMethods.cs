/*
 * Gathers the P/Invoke declarations the library uses to reach Windows, with the status enums they
 * return, the registry roots and graphics power setting GUIDs they take, and one managed helper,
 * GetActiveGuid. Several resources come back from one call and must go to its partner: a device
 * context to DeleteDC, an adapter handle to D3DKMTCloseAdapter and a device information set to
 * SetupDiDestroyDeviceInfoList. Likewise, a registry key goes to RegCloseKey, a library to
 * FreeLibrary, session data to WTSFreeMemory and a token to CloseHandle. The class keeps no state
 * apart from the public GUID fields.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.Native
{
    /// <summary>
    /// Windows functions the library calls: display configuration (user32), adapter access and
    /// driver escapes (gdi32), device and registry lookup (setupapi, advapi32), power scheme values
    /// (powrprof) and library loading (kernel32). Strings are passed as UTF-16.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// NTSTATUS values returned by the D3DKMT calls and passed on by the escape classes. The
        /// success value carries every spelling the callers use.
        /// </summary>
        public enum NTStatus : uint
        {
            Success = 0x00000000,
            STATUS_SUCCESS = Success,
            StatusSuccess = Success,
            Succeeded = Success,
            /// <summary>
            /// From here down, every value has 0xC in its top nibble, the NTSTATUS error severity,
            /// so only the aliases of zero above mean success.
            /// </summary>
            Unsuccessful = 0xC0000001,
            NotImplemented = 0xC0000002,
            InvalidParameters = 0xC000000D,
            NotSupported = 0xC00000BB,
            CommandFailed = 0xC0000183,
            InvalidDisplayAdapter = 0xC01E0002
        }

        /// <summary>
        /// Win32 error codes returned by the display configuration and registry calls.
        /// </summary>
        public enum WinError : int
        {
            Success = 0,
            SUCCESS = Success,
            ERROR_SUCCESS = Success,
            /// <summary>
            /// These are the standard Win32 values of ERROR_GEN_FAILURE and
            /// ERROR_INVALID_PARAMETER.
            /// </summary>
            GenericFailure = 31,
            InvalidParameter = 87
        }

        /// <summary>
        /// Predefined registry root, sign-extended as in the Windows headers.
        /// </summary>
        public static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
        /// <summary>
        /// In a 64-bit process, new IntPtr(int) sign-extends, so 0x80000001 becomes
        /// 0xFFFFFFFF80000001, the form the registry calls expect.
        /// </summary>
        public static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
        public static readonly IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));

        /// <summary>
        /// Power settings subgroup of the graphics driver and its power plan setting, whose index
        /// is 0 for maximum battery life, 1 for balanced and 2 for maximum performance. Passed by
        /// reference to the powrprof calls, so not readonly.
        /// </summary>
        public static Guid GUID_SUBGROUP_GFX_SETTINGS = new Guid("44F3BECA-A7C0-460E-9DF2-BB8B99E0CBA6");
        public static Guid GUID_POWERPLAN = new Guid("3619C3F2-AFB2-4AFC-B0E9-E7FEF372DE36");

        #region user32: display configuration
        /// <summary>
        /// Gives the array sizes for QueryDisplayConfig with the same flags. A topology change
        /// between the two calls makes QueryDisplayConfig fail with ERROR_INSUFFICIENT_BUFFER, so
        /// both calls must then be repeated.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern WinError GetDisplayConfigBufferSizes(QueryDisplayFlags flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);

        /// <summary>
        /// Pass IntPtr.Zero as currentTopologyId unless flags include DatabaseCurrent, since
        /// Windows rejects a topology pointer otherwise.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern WinError QueryDisplayConfig(QueryDisplayFlags flags, ref uint numPathArrayElements, [Out] DCPathInfo[] pathInfoArray,
            ref uint numModeInfoArrayElements, [Out] DCModeInfo[] modeInfoArray, IntPtr currentTopologyId);

        /// <summary>
        /// Overload for DatabaseCurrent, which requires the topology identifier to be returned.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern WinError QueryDisplayConfig(QueryDisplayFlags flags, ref uint numPathArrayElements, [Out] DCPathInfo[] pathInfoArray,
            ref uint numModeInfoArrayElements, [Out] DCModeInfo[] modeInfoArray, out DCTopologyId currentTopologyId);

        /// <summary>
        /// The counts give the number of entries used in each array; with UseSuppliedDisplayConfig
        /// the arrays describe the whole new topology.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern WinError SetDisplayConfig(uint numPathArrayElements, [In] DCPathInfo[] pathArray, uint numModeInfoArrayElements,
            [In] DCModeInfo[] modeInfoArray, SdcFlags flags);

        /// <summary>
        /// There is one overload per packet type. Each packet's header must carry its type, size,
        /// adapter and id before the call, or Windows returns ERROR_INVALID_PARAMETER.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern WinError DisplayConfigGetDeviceInfo(ref DCTargetPreferredMode deviceName);

        [DllImport("user32.dll")]
        public static extern WinError DisplayConfigGetDeviceInfo(ref DCAdapterName deviceName);

        [DllImport("user32.dll")]
        public static extern WinError DisplayConfigGetDeviceInfo(ref DCSourceDeviceName deviceName);

        [DllImport("user32.dll")]
        public static extern WinError DisplayConfigGetDeviceInfo(ref DCTargetDeviceName deviceName);

        [DllImport("user32.dll")]
        public static extern WinError DisplayConfigGetDeviceInfo(ref DCTargetBaseType deviceName);

        [DllImport("user32.dll")]
        public static extern WinError DisplayConfigGetDeviceInfo(ref DCSupportVirtualResolution deviceName);

        /// <summary>
        /// in passes the packet by readonly reference, matching the pointer the Windows function
        /// takes.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern WinError DisplayConfigSetDeviceInfo(in DCSupportVirtualResolution setPacket);

        /// <summary>
        /// Returns false once iDevNum passes the last device, which ends an enumeration loop; cb in
        /// the record must be set first.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "EnumDisplayDevicesW")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumDisplayDevices(string lpDevice, int iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        /// <summary>
        /// Returns nonzero on success. modeNum -1 asks for the current settings and -2 for the
        /// registry settings, while counting up from 0 lists each mode until the call returns 0.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "EnumDisplaySettingsW")]
        public static extern int EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);
        #endregion

        #region gdi32: device contexts and D3DKMT
        /// <summary>
        /// The returned device context must be released with DeleteDC.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "CreateDCW")]
        public static extern IntPtr CreateDC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr lpInitData);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteDC(IntPtr hdc);

        /// <summary>
        /// On success hAdapter and AdapterLuid are filled, and the handle stays open until
        /// D3DKMTCloseAdapter.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern NTStatus D3DKMTOpenAdapterFromDeviceName(ref D3DKMT_OPENADAPTERFROMDEVICENAME openAdapter);

        [DllImport("gdi32.dll")]
        public static extern NTStatus D3DKMTOpenAdapterFromHdc(ref D3DKMT_OPENADAPTERFROMHDC openAdapter);

        [DllImport("gdi32.dll")]
        public static extern NTStatus D3DKMTCloseAdapter(ref D3DKMT_CLOSEADAPTER closeAdapter);

        [DllImport("gdi32.dll")]
        public static extern NTStatus D3DKMTQueryAdapterInfo(ref D3DKMT_QUERYADAPTERINFO queryAdapterInfo);

        /// <summary>
        /// Sends the private data block named in the escape structure to the adapter's kernel-mode
        /// driver; the block must stay valid for the whole call.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern NTStatus D3DKMTEscape(ref D3DKMT_ESCAPE escape);
        #endregion

        #region setupapi: device information sets
        /// <summary>
        /// Failure returns INVALID_HANDLE_VALUE (-1), not zero, and a valid set must be freed with
        /// SetupDiDestroyDeviceInfoList.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, EntryPoint = "SetupDiGetClassDevsW")]
        public static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr hwndParent, uint flags);

        [DllImport("setupapi.dll")]
        public static extern IntPtr SetupDiCreateDeviceInfoList(in Guid classGuid, IntPtr hwndParent);

        [DllImport("setupapi.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

        /// <summary>
        /// memberIndex counts up from 0 until the call returns false with ERROR_NO_MORE_ITEMS; the
        /// record's cbSize must be set first.
        /// </summary>
        [DllImport("setupapi.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, uint memberIndex, ref SP_DEVINFO_DATA deviceInfoData);

        [DllImport("setupapi.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid,
            uint memberIndex, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData);

        /// <summary>
        /// deviceInterfaceDetailDataSize gives the bytes available in the detail record, and
        /// requiredSize reports how many the device path needs.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, EntryPoint = "SetupDiGetDeviceInterfaceDetailW")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData,
            ref SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData, uint deviceInterfaceDetailDataSize, ref uint requiredSize,
            ref SP_DEVINFO_DATA deviceInfoData);

        /// <summary>
        /// propertyBufferSize is in bytes. A buffer that is too small makes the call fail and sets
        /// requiredSize to the needed size, so it can be repeated with a larger array.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, EntryPoint = "SetupDiGetDeviceRegistryPropertyW")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetupDiGetDeviceRegistryProperty(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, uint property,
            out uint propertyRegDataType, byte[] propertyBuffer, uint propertyBufferSize, out uint requiredSize);

        /// <summary>
        /// Writes the property into caller-allocated unmanaged memory of propertyBufferSize bytes;
        /// flags must be 0.
        /// </summary>
        [DllImport("setupapi.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetupDiGetDevicePropertyW(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, ref DEVPROPKEY propertyKey,
            out uint propertyType, IntPtr propertyBuffer, uint propertyBufferSize, out uint requiredSize, uint flags);

        /// <summary>
        /// deviceInstanceId points to a UTF-16 instance id; deviceInfoData is filled in place.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiOpenDeviceInfoW")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetupDiOpenDeviceInfo(IntPtr deviceInfoSet, IntPtr deviceInstanceId, IntPtr hwndParent, uint openFlags,
            in SP_DEVINFO_DATA deviceInfoData);

        /// <summary>
        /// Returns INVALID_HANDLE_VALUE on failure, and an opened key is closed with RegCloseKey.
        /// </summary>
        [DllImport("setupapi.dll")]
        public static extern IntPtr SetupDiOpenDevRegKey(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData, uint scope, uint hwProfile,
            uint keyType, uint samDesired);
        #endregion

        #region advapi32: registry
        /// <summary>
        /// phkResult is valid only when the result is Success, and it then needs RegCloseKey.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegOpenKeyExW")]
        public static extern WinError RegOpenKeyEx(IntPtr hKey, string subKey, uint options, uint samDesired, out IntPtr phkResult);

        /// <summary>
        /// lpcbData is in bytes, not characters. A StringBuilder with capacity 256 holds 512 bytes
        /// of UTF-16, and on return lpcbData gives the bytes written, terminator included.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegQueryValueExW")]
        public static extern WinError RegQueryValueEx(IntPtr hKey, string lpValueName, IntPtr lpReserved, ref int lpType, StringBuilder lpData, ref int lpcbData);

        /// <summary>
        /// Raw-buffer overload for numeric or binary values; lpType reports the stored registry
        /// type.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegQueryValueExW")]
        public static extern WinError RegQueryValueEx(IntPtr hKey, string lpValueName, IntPtr lpReserved, ref int lpType, IntPtr lpData, ref int lpcbData);

        /// <summary>
        /// lpdwDisposition tells whether the key was newly created or already existed.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegCreateKeyExW")]
        public static extern WinError RegCreateKeyEx(IntPtr hKey, string subKey, uint reserved, string lpClass, uint options, uint samDesired,
            IntPtr lpSecurityAttributes, out IntPtr phkResult, out uint lpdwDisposition);

        /// <summary>
        /// cbData is the byte count of lpData; for a UTF-16 string it includes the two terminator
        /// bytes.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegSetValueExW")]
        public static extern WinError RegSetValueEx(IntPtr hKey, string lpValueName, uint reserved, uint dwType, byte[] lpData, int cbData);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegDeleteValueW")]
        public static extern WinError RegDeleteValue(IntPtr hKey, string lpValueName);

        [DllImport("advapi32.dll")]
        public static extern WinError RegCloseKey(IntPtr hKey);
        #endregion

        #region powrprof: power scheme values
        /// <summary>
        /// Windows allocates the returned GUID, and the caller frees it with LocalFree, as
        /// GetActiveGuid does.
        /// </summary>
        [DllImport("powrprof.dll")]
        public static extern uint PowerGetActiveScheme(IntPtr userRootPowerKey, out IntPtr activePolicyGuid);

        /// <summary>
        /// The AC index is the plugged-in value and the DC index the on-battery value; each read
        /// returns 0 on success.
        /// </summary>
        [DllImport("powrprof.dll")]
        public static extern uint PowerReadACValueIndex(IntPtr rootPowerKey, ref Guid schemeGuid, ref Guid subGroupOfPowerSettingsGuid,
            ref Guid powerSettingGuid, ref uint acValueIndex);

        [DllImport("powrprof.dll")]
        public static extern uint PowerReadDCValueIndex(IntPtr rootPowerKey, ref Guid schemeGuid, ref Guid subGroupOfPowerSettingsGuid,
            ref Guid powerSettingGuid, ref uint dcValueIndex);

        /// <summary>
        /// Writes change the stored value within the given scheme; like the reads, they return 0 on
        /// success.
        /// </summary>
        [DllImport("powrprof.dll")]
        public static extern uint PowerWriteACValueIndex(IntPtr rootPowerKey, ref Guid schemeGuid, ref Guid subGroupOfPowerSettingsGuid,
            ref Guid powerSettingGuid, uint acValueIndex);

        [DllImport("powrprof.dll")]
        public static extern uint PowerWriteDCValueIndex(IntPtr rootPowerKey, ref Guid schemeGuid, ref Guid subGroupOfPowerSettingsGuid,
            ref Guid powerSettingGuid, uint dcValueIndex);

        /// <summary>
        /// The active power scheme, or Guid.Empty when it cannot be read.
        /// </summary>
        public static Guid GetActiveGuid()
        {
            Guid activeScheme = Guid.Empty;
            // Both checks guard the read: a nonzero result or a null pointer leaves Guid.Empty in
            // place.
            if (PowerGetActiveScheme(IntPtr.Zero, out IntPtr activePolicyGuid) == 0 && activePolicyGuid != IntPtr.Zero)
            {
                // Copies the 16 bytes out before the unmanaged block is freed.
                activeScheme = Marshal.PtrToStructure<Guid>(activePolicyGuid);
                // The GUID was allocated by powrprof, so it goes back through LocalFree once its
                // value has been copied.
                LocalFree(activePolicyGuid);
            }
            return activeScheme;
        }
        #endregion

        #region kernel32: libraries and errors
        /// <summary>
        /// A loaded module stays mapped until a matching FreeLibrary call.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "LoadLibraryW")]
        public static extern IntPtr LoadLibrary(string lpLibFileName);

        /// <summary>
        /// Export names are plain ANSI with no wide form, hence ANSI marshaling and ExactSpelling.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool FreeLibrary(IntPtr hLibModule);

        [DllImport("kernel32.dll")]
        public static extern IntPtr LocalFree(IntPtr hMem);

        [DllImport("kernel32.dll")]
        public static extern uint GetLastError();

        /// <summary>
        /// With SetLastError set, the error code of a failure is read through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseHandle(IntPtr hObject);
        #endregion

        #region wtsapi32: sessions and their users
        /// <summary>
        /// version must be 1. The array returned in ppSessionInfo holds pCount entries and must be
        /// freed with WTSFreeMemory.
        /// </summary>
        [DllImport("wtsapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "WTSEnumerateSessionsW", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool WTSEnumerateSessions(IntPtr hServer, uint reserved, uint version, out IntPtr ppSessionInfo, out int pCount);

        [DllImport("wtsapi32.dll")]
        public static extern void WTSFreeMemory(IntPtr pMemory);

        /// <summary>
        /// The caller must run as LocalSystem with the TCB privilege, and a returned token is
        /// closed with CloseHandle.
        /// </summary>
        [DllImport("wtsapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool WTSQueryUserToken(uint sessionId, out IntPtr phToken);
        #endregion
    }
}

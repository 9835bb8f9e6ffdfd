/*
 * Reads and writes Windows registry values in two areas: the driver keys of present display-class
 * devices, and a settings tree rooted at DataConstants.CUI_ROOT_REGKEY. The device-key methods
 * list present display devices with SetupDiGetClassDevs, walk them with SetupDiEnumDeviceInfo and
 * open each one's driver key with SetupDiOpenDevRegKey. They then query, set or delete values and
 * destroy the device list afterwards. The settings methods funnel into ReadValue, WriteValue and
 * DeleteValue, which open keys through advapi32 and convert between raw bytes and int, string or
 * byte[]. The class keeps no state. GetHKRHandle is the one method that hands an open key to its
 * caller, who must close it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using PellaRel.ZALSAREL.CoreLibrary.Constants;
using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native.Model;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Util;

namespace PellaRel.ZALSAREL.CoreLibrary.Registry
{
    /// <summary>
    /// Registry access through advapi32 and SetupAPI: values of the graphics driver's own key, and
    /// the control settings under DataConstants.CUI_ROOT_REGKEY in HKLM and HKCU.
    /// </summary>
    public static class RegistryService
    {
        /// <summary>
        /// KEY_READ and KEY_WRITE are the standard Windows access masks, ORed together for
        /// read-write opens. KEY_WOW64_32KEY is added when registry32 is true, so the open
        /// addresses the 32-bit registry view on 64-bit Windows.
        /// </summary>
        private const uint KEY_READ = 0x20019;
        private const uint KEY_WRITE = 0x20006;
        private const uint KEY_WOW64_32KEY = 0x0200;
        /// <summary>
        /// SetupAPI property code for a device's location text, which SetD3DSettingDriverRegPath
        /// parses into PCI bus, device and function.
        /// </summary>
        private const uint SPDRP_LOCATION_INFORMATION = 0x0000000D;

        /// <summary>
        /// Reads a value of the graphics driver key: a DWORD for T int (-1 when it cannot be
        /// read), a string for T string (a path made absolute, except DriverDesc).
        /// </summary>
        public static T GetRegDriverInfo<T>(string kKeyString, RegistryValueKind keyType) where T : IConvertible
        {
            T ret = default(T);
            // The key from GetHKRHandle is owned here and closed in the finally block. When the
            // handle is -1, the device list could not be made, so nothing is queried and
            // default(T) is returned.
            IntPtr hKRHandle = GetHKRHandle();
            IntPtr vPtr = IntPtr.Zero;

            if (hKRHandle.ToInt64() != -1)
            {
                try
                {
                    if (typeof(T) == typeof(int))
                    {
                        // The type slot is passed by reference, and RegQueryValueEx overwrites it
                        // with the value's stored type.
                        int kKeyValue = (int)keyType;
                        // The buffer is 4 bytes, so a stored value larger than that makes the
                        // query fail, and the result becomes -1.
                        int DataSize = sizeof(int);
                        vPtr = Marshal.AllocHGlobal(DataSize);
                        if (NativeMethods.RegQueryValueEx(hKRHandle, kKeyString, IntPtr.Zero, ref kKeyValue, vPtr, ref DataSize) == NativeMethods.WinError.Success)
                        {
                            ret = (T)(object)Marshal.ReadInt32(vPtr);
                        }
                        else
                        {
                            // Any failed query, including a missing value, yields -1, so a stored
                            // -1 cannot be told apart from a failure.
                            ret = (T)(object)(-1);
                        }
                    }
                    else if (typeof(T) == typeof(string))
                    {
                        StringBuilder objSB = new StringBuilder(260);
                        int DataSize = 0x104;
                        int kKeyValue = (int)RegistryValueKind.String;
                        if (NativeMethods.RegQueryValueEx(hKRHandle, kKeyString, IntPtr.Zero, ref kKeyValue, objSB, ref DataSize) == NativeMethods.WinError.Success)
                        {
                            // GetFullPath resolves a relative stored path against the process's
                            // current directory. DriverDesc is returned exactly as read.
                            ret = (T)(object)(kKeyString == "DriverDesc" ? objSB.ToString() : System.IO.Path.GetFullPath(objSB.ToString()));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggingServices.Instance.WriteLine<RegistryCalls>("GetRegDriverInfo. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                }
                finally
                {
                    // A zero handle, meaning no device matched, is not closed.
                    if (hKRHandle != IntPtr.Zero)
                    {
                        NativeMethods.RegCloseKey(hKRHandle);
                    }
                    if (vPtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(vPtr);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads a string value from the driver key of every present display device that has it,
        /// numbered 0, 1, ... in device order.
        /// </summary>
        public static Dictionary<int, string> GetRegDriverInfoGPU(string kKeyString, RegistryValueKind keyType)
        {
            Dictionary<int, string> values = new Dictionary<int, string>();
            Guid classGUIDDisplay = NativeConstants.classGUIDDisplay;
            IntPtr hDevInfo = NativeMethods.SetupDiGetClassDevs(ref classGUIDDisplay, 0, IntPtr.Zero, NativeConstants.DIGCF_PRESENT);
            if (hDevInfo.ToInt64() == -1)
            {
                return values;
            }
            try
            {
                SP_DEVINFO_DATA devInfoData = new SP_DEVINFO_DATA();
                devInfoData.cbSize = Marshal.SizeOf(devInfoData);
                // The loop ends when SetupDiEnumDeviceInfo returns false past the last device.
                for (uint dwIndex = 0; NativeMethods.SetupDiEnumDeviceInfo(hDevInfo, dwIndex, ref devInfoData); dwIndex++)
                {
                    IntPtr hKey = NativeMethods.SetupDiOpenDevRegKey(hDevInfo, ref devInfoData, NativeConstants.DICS_FLAG_GLOBAL, 0, NativeConstants.DIREG_DRV, KEY_READ);
                    // A device whose driver key cannot be opened is skipped without logging.
                    if (hKey.ToInt64() == -1)
                    {
                        continue;
                    }
                    int type = (int)keyType;
                    // size counts bytes, so 2048 bytes match the 1024-character UTF-16 buffer.
                    int size = 2048;
                    StringBuilder szData = new StringBuilder(1024);
                    if (NativeMethods.RegQueryValueEx(hKey, kKeyString, IntPtr.Zero, ref type, szData, ref size) == NativeMethods.WinError.Success)
                    {
                        // Keys come from values.Count, not dwIndex, so they stay dense. For
                        // example, with three devices where the second lacks the value, the
                        // results get keys 0 and 1, and key 1 belongs to the third device.
                        values.Add(values.Count, szData.ToString());
                    }
                    NativeMethods.RegCloseKey(hKey);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<RegistryCalls>("GetRegDriverInfoGPU. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            finally
            {
                // The device list is destroyed in finally, so it is released even after an
                // exception.
                NativeMethods.SetupDiDestroyDeviceInfoList(hDevInfo);
            }
            return values;
        }

        /// <summary>
        /// The driver key of the first present display device that has a DriverStorePathForMDF
        /// value; the caller closes it. Zero when none matches, -1 when the devices cannot be
        /// listed.
        /// </summary>
        public static IntPtr GetHKRHandle(bool isInbox = false)
        {
            IntPtr hKRHandle = IntPtr.Zero;
            Guid classGUIDDisplay = NativeConstants.classGUIDDisplay;
            // With isInbox, write access is added, so the caller can also write through the
            // returned key.
            uint desiredAccess = isInbox ? KEY_READ | KEY_WRITE : KEY_READ;

            IntPtr hDevInfo = NativeMethods.SetupDiGetClassDevs(ref classGUIDDisplay, 0, IntPtr.Zero, NativeConstants.DIGCF_PRESENT);
            if (hDevInfo.ToInt64() == -1)
            {
                // The invalid handle (-1) is passed back unchanged, which is why callers test for
                // both -1 and zero.
                return hDevInfo;
            }
            SP_DEVINFO_DATA devInfoData = new SP_DEVINFO_DATA();
            devInfoData.cbSize = Marshal.SizeOf(devInfoData);
            for (uint dwIndex = 0; NativeMethods.SetupDiEnumDeviceInfo(hDevInfo, dwIndex, ref devInfoData); dwIndex++)
            {
                hKRHandle = NativeMethods.SetupDiOpenDevRegKey(hDevInfo, ref devInfoData, NativeConstants.DICS_FLAG_GLOBAL, 0, NativeConstants.DIREG_DRV, desiredAccess);
                if (hKRHandle.ToInt64() == -1)
                {
                    LoggingServices.Instance.WriteLine<RegistryCalls>("GetHKRHandle: Unable to open RegKey.", LogLevel.Error);
                    // Resetting to zero here means that when the last device fails to open, the
                    // method returns zero, not -1.
                    hKRHandle = IntPtr.Zero;
                    continue;
                }
                int type = 0;
                int size = 2048;
                StringBuilder szData = new StringBuilder(1024);
                if (NativeMethods.RegQueryValueEx(hKRHandle, DataConstants.REG_SUBKEY_DRV_PATH, IntPtr.Zero, ref type, szData, ref size) == NativeMethods.WinError.Success)
                {
                    // Breaking leaves this key open in hKRHandle, and its ownership passes to the
                    // caller.
                    break;
                }
                // Keys of devices without the driver-path value are closed here, so at most one
                // key is ever left open.
                NativeMethods.RegCloseKey(hKRHandle);
                hKRHandle = IntPtr.Zero;
            }
            NativeMethods.SetupDiDestroyDeviceInfoList(hDevInfo);
            return hKRHandle;
        }

        /// <summary>
        /// True when the driver key of the primary graphics adapter holds the Inst value, that is,
        /// the extension's settings live under the adapter rather than under a software component.
        /// </summary>
        public static bool KeyUnderPrimaryAdapter()
        {
            // The adapter checked is whichever present display device GetHKRHandle finds first
            // with the driver-path value.
            IntPtr hKRHandle = GetHKRHandle();
            if (hKRHandle == IntPtr.Zero || hKRHandle.ToInt64() == -1)
            {
                return false;
            }
            int type = 0;
            int size = 2048;
            StringBuilder szData = new StringBuilder(1024);
            // Only the value's presence matters; the data read into szData is discarded.
            bool found = NativeMethods.RegQueryValueEx(hKRHandle, DataConstants.REG_SUBKEY_INST, IntPtr.Zero, ref type, szData, ref size) == NativeMethods.WinError.Success;
            NativeMethods.RegCloseKey(hKRHandle);
            return found;
        }

        /// <summary>
        /// Reads a value under HKLM\CUI_ROOT_REGKEY\subKey: int for a DWORD, byte[] for binary data,
        /// string for a string; null when the key or value is missing.
        /// </summary>
        public static object ReadHKLM(string subKey, string valueName, bool writeable = false, bool registry32 = false)
        {
            // CUI_ROOT_REGKEY and subKey are joined with no separator added, so any backslash must
            // already be in one of them. ReadValue takes the full path.
            return ReadValue(NativeMethods.HKEY_LOCAL_MACHINE, DataConstants.CUI_ROOT_REGKEY + subKey, valueName, writeable, registry32);
        }

        /// <summary>
        /// The current user's counterpart of ReadHKLM, with the same path and type rules.
        /// </summary>
        public static object ReadHKCU(string subKey, string valueName, bool writeable = false, bool registry32 = false)
        {
            return ReadValue(NativeMethods.HKEY_CURRENT_USER, DataConstants.CUI_ROOT_REGKEY + subKey, valueName, writeable, registry32);
        }

        /// <summary>
        /// Writes a value under HKLM\CUI_ROOT_REGKEY\subKey, creating the key; false when it fails.
        /// </summary>
        public static bool WriteHKLM(string subKey, string valueName, object value, RegistryValueKind kind, bool writeable = false, bool registry32 = false)
        {
            // WriteValue prefixes CUI_ROOT_REGKEY itself, so subKey is passed on as given.
            return WriteValue(NativeMethods.HKEY_LOCAL_MACHINE, subKey, valueName, value, kind, registry32);
        }

        /// <summary>
        /// The current user's counterpart of WriteHKLM, with the same path rules.
        /// </summary>
        public static bool WriteHKCU(string subKey, string valueName, object value, RegistryValueKind kind, bool writeable = false, bool registry32 = false)
        {
            return WriteValue(NativeMethods.HKEY_CURRENT_USER, subKey, valueName, value, kind, registry32);
        }

        /// <summary>
        /// Deletes a value under HKLM\CUI_ROOT_REGKEY\subKey; false when the key or value is
        /// missing or cannot be deleted.
        /// </summary>
        public static bool DeleteHKLM(string subKey, string valueName, bool writeable = false, bool registry32 = false)
        {
            // DeleteValue prefixes CUI_ROOT_REGKEY and only opens the key, never creates it.
            return DeleteValue(NativeMethods.HKEY_LOCAL_MACHINE, subKey, valueName, registry32);
        }

        public static bool DeleteHKCU(string subKey, string valueName, bool writeable = false, bool registry32 = false)
        {
            return DeleteValue(NativeMethods.HKEY_CURRENT_USER, subKey, valueName, registry32);
        }

        /// <summary>
        /// Writes a binary 3D setting into the driver key of each present display device whose PCI
        /// location is one of the setting's, or deletes it there when its Value is null; false when
        /// it was written to (or deleted from) none.
        /// </summary>
        public static bool SetD3DSettingDriverRegPath(D3DSettingsRegistry settingRegistryInfo)
        {
            bool written = false;
            Guid classGUIDDisplay = NativeConstants.classGUIDDisplay;
            IntPtr hDevInfo = NativeMethods.SetupDiGetClassDevs(ref classGUIDDisplay, 0, IntPtr.Zero, NativeConstants.DIGCF_PRESENT);
            if (hDevInfo.ToInt64() == -1)
            {
                return false;
            }
            try
            {
                SP_DEVINFO_DATA devInfoData = new SP_DEVINFO_DATA();
                devInfoData.cbSize = Marshal.SizeOf(devInfoData);
                for (uint dwIndex = 0; NativeMethods.SetupDiEnumDeviceInfo(hDevInfo, dwIndex, ref devInfoData); dwIndex++)
                {
                    // The property comes back as UTF-16 text, and the unused tail of the 256-byte
                    // buffer is trimmed as nulls before parsing.
                    byte[] location = new byte[256];
                    NativeMethods.SetupDiGetDeviceRegistryProperty(hDevInfo, ref devInfoData, SPDRP_LOCATION_INFORMATION, out _, location, (uint)location.Length, out _);
                    PCILocation pciLocation = GfxDeviceAdapter.ParsePCILocationFromString(Encoding.Unicode.GetString(location).Trim('\0'));
                    // Only bus, device and function are compared, and a device matching none of
                    // the setting's PCIInfo entries is left untouched.
                    if (!settingRegistryInfo.PCIInfo.Exists(pci => pci.Bus == pciLocation.Bus && pci.Device == pciLocation.Device && pci.Function == pciLocation.Function))
                    {
                        continue;
                    }
                    IntPtr hKey = NativeMethods.SetupDiOpenDevRegKey(hDevInfo, ref devInfoData, NativeConstants.DICS_FLAG_GLOBAL, 0, NativeConstants.DIREG_DRV, KEY_READ | KEY_WRITE);
                    if (hKey.ToInt64() == -1)
                    {
                        LoggingServices.Instance.WriteLine<RegistryCalls>("SetD3DSettingDriverRegPath: Unable to open RegKey.", LogLevel.Error);
                        continue;
                    }
                    // The |= makes the result true once any matching device succeeds, and a later
                    // failure does not clear it. For example, if the first of two matches succeeds
                    // and the second fails, the result is still true.
                    written |= (settingRegistryInfo.Value == null ? NativeMethods.RegDeleteValue(hKey, settingRegistryInfo.Name) : NativeMethods.RegSetValueEx(hKey, settingRegistryInfo.Name, 0, (uint)RegistryValueKind.Binary, settingRegistryInfo.Value, settingRegistryInfo.Value.Length)) == NativeMethods.WinError.Success;
                    NativeMethods.RegCloseKey(hKey);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<RegistryCalls>("SetD3DSettingDriverRegPath. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            finally
            {
                NativeMethods.SetupDiDestroyDeviceInfoList(hDevInfo);
            }
            return written;
        }

        /// <summary>
        /// Reads a display's colour value of the current user: a QWORD holding the double's bits,
        /// named after the key, under HKCU\CUI_ROOT_REGKEY\Display\displayId. False (and 0) when
        /// it is missing.
        /// </summary>
        public static bool GetDisplayKey(int displayId, DisplayRegistryKey key, out double value)
        {
            // value is set before any check, so it is 0 on every false return.
            value = 0;
            // ReadValue returns QWORD data as byte[] through its default branch. A missing value,
            // an int, a string or an array whose length is not 8 all return false. For example,
            // displayId 2 reads HKCU\CUI_ROOT_REGKEY + "Display\2".
            if (!(ReadHKCU(DisplayKeyPath(displayId), key.ToString()) is byte[] data) || data.Length != sizeof(long))
            {
                return false;
            }
            // BitConverter reads the 8 bytes in machine order, and Hex2Double turns that integer
            // back into the double.
            value = DataTypeConversion.Hex2Double(BitConverter.ToInt64(data, 0));
            return true;
        }

        /// <summary>
        /// Writes a display's colour value into the hive of the user with the given SID
        /// (HKEY_USERS\sid), where GetDisplayKey reads it when that user is the current one; false
        /// when the user's hive is not loaded or the write fails.
        /// </summary>
        public static bool SetDisplayKey(int displayId, DisplayRegistryKey key, double value, string sid)
        {
            // The sid subkey of HKEY_USERS is opened only if that user's hive is loaded; otherwise
            // false is returned.
            if (NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_USERS, sid, 0, KEY_READ | KEY_WRITE, out IntPtr hUser) != NativeMethods.WinError.Success)
            {
                return false;
            }
            try
            {
                // Double2Hex gives the double's integer form and GetBytes gives its 8 bytes, the
                // layout GetDisplayKey expects.
                byte[] data = BitConverter.GetBytes(DataTypeConversion.Double2Hex(value));
                // hUser becomes the root and WriteValue prefixes CUI_ROOT_REGKEY, giving
                // HKEY_USERS\sid\CUI_ROOT_REGKEY\Display\displayId. The QWord kind takes
                // WriteValue's byte[] branch.
                return WriteValue(hUser, DisplayKeyPath(displayId), key.ToString(), data, RegistryValueKind.QWord, false);
            }
            finally
            {
                // The user hive key is closed after WriteValue has closed its own subkey.
                NativeMethods.RegCloseKey(hUser);
            }
        }

        /// <summary>
        /// True when the current user's IgnoreColorToggle DWORD under REG_SUBKEY_IGN is 1.
        /// </summary>
        public static bool GetColorToggleFlag()
        {
            // REG_SUBKEY_IGN is used as the whole path, without the CUI_ROOT_REGKEY prefix. The
            // pattern needs a DWORD, so a missing value or any other type gives false.
            return ReadValue(NativeMethods.HKEY_CURRENT_USER, DataConstants.REG_SUBKEY_IGN, DataConstants.REG_IGNORE_COLOR_TOGGLE, false, false) is int flag && flag == 1;
        }

        private static string DisplayKeyPath(int displayId)
        {
            // For example, 3 gives "Display\3", which the callers place under CUI_ROOT_REGKEY.
            return "Display\\" + displayId;
        }

        private static object ReadValue(IntPtr root, string keyPath, string valueName, bool writeable, bool registry32)
        {
            object value = null;
            uint access = (writeable ? KEY_READ | KEY_WRITE : KEY_READ) | (registry32 ? KEY_WOW64_32KEY : 0);
            if (NativeMethods.RegOpenKeyEx(root, keyPath, 0, access, out IntPtr hKey) != NativeMethods.WinError.Success)
            {
                return null;
            }
            IntPtr data = IntPtr.Zero;
            try
            {
                int type = 0;
                int size = 0;
                // The first query passes no buffer and only reports the value's type and size in
                // bytes.
                if (NativeMethods.RegQueryValueEx(hKey, valueName, IntPtr.Zero, ref type, IntPtr.Zero, ref size) == NativeMethods.WinError.Success)
                {
                    // Math.Max keeps the allocation non-empty when the stored value has zero
                    // length.
                    data = Marshal.AllocHGlobal(Math.Max(size, 1));
                    if (NativeMethods.RegQueryValueEx(hKey, valueName, IntPtr.Zero, ref type, data, ref size) == NativeMethods.WinError.Success)
                    {
                        switch ((RegistryValueKind)type)
                        {
                            case RegistryValueKind.DWord:
                                // Only the first 4 bytes are read as the int.
                                value = Marshal.ReadInt32(data);
                                break;
                            case RegistryValueKind.String:
                            case RegistryValueKind.ExpandString:
                                // size / 2 turns bytes into UTF-16 characters, then the terminator
                                // is trimmed. For example, "abc" is stored as 8 bytes, read as 4
                                // characters "abc\0" and returned as "abc".
                                value = Marshal.PtrToStringUni(data, size / 2).TrimEnd('\0');
                                break;
                            // Binary, QWORD and every other type are returned as a byte array of
                            // the reported length.
                            default:
                                byte[] bytes = new byte[size];
                                Marshal.Copy(data, bytes, 0, size);
                                value = bytes;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<RegistryCalls>("ReadValue. " + keyPath + "\\" + valueName + " Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            finally
            {
                if (data != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(data);
                }
                // After a successful open, the key is closed on every path. An exception is
                // logged, and whatever value was set by then is returned, null unless the
                // conversion finished.
                NativeMethods.RegCloseKey(hKey);
            }
            return value;
        }

        private static bool WriteValue(IntPtr root, string subKey, string valueName, object value, RegistryValueKind kind, bool registry32)
        {
            bool result = false;
            uint access = KEY_READ | KEY_WRITE | (registry32 ? KEY_WOW64_32KEY : 0);
            // RegCreateKeyEx opens the key or creates it if missing, so a write never fails for a
            // missing path alone.
            if (NativeMethods.RegCreateKeyEx(root, DataConstants.CUI_ROOT_REGKEY + subKey, 0, null, 0, access, IntPtr.Zero, out IntPtr hKey, out _) != NativeMethods.WinError.Success)
            {
                return false;
            }
            try
            {
                byte[] data;
                switch (kind)
                {
                    case RegistryValueKind.DWord:
                        // Convert.ToInt32 accepts numbers and numeric strings, and GetBytes writes
                        // them in machine order. A value that cannot be converted throws, which is
                        // logged and gives false.
                        data = BitConverter.GetBytes(Convert.ToInt32(value));
                        break;
                    case RegistryValueKind.String:
                    case RegistryValueKind.ExpandString:
                        // The terminator is included in the written length. For example, "ab"
                        // becomes "ab\0", which is 6 bytes.
                        data = Encoding.Unicode.GetBytes(value + "\0");
                        break;
                    default:
                        // Any other kind needs a byte[], and a value of another type throws
                        // InvalidCastException, which is logged and gives false.
                        data = (byte[])value;
                        break;
                }
                result = NativeMethods.RegSetValueEx(hKey, valueName, 0, (uint)kind, data, data.Length) == NativeMethods.WinError.Success;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<RegistryCalls>("WriteValue. " + subKey + "\\" + valueName + " Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            finally
            {
                NativeMethods.RegCloseKey(hKey);
            }
            return result;
        }

        private static bool DeleteValue(IntPtr root, string subKey, string valueName, bool registry32)
        {
            uint access = KEY_READ | KEY_WRITE | (registry32 ? KEY_WOW64_32KEY : 0);
            // The key is opened, not created, so a missing key returns false without changing the
            // registry.
            if (NativeMethods.RegOpenKeyEx(root, DataConstants.CUI_ROOT_REGKEY + subKey, 0, access, out IntPtr hKey) != NativeMethods.WinError.Success)
            {
                return false;
            }
            bool result = NativeMethods.RegDeleteValue(hKey, valueName) == NativeMethods.WinError.Success;
            NativeMethods.RegCloseKey(hKey);
            return result;
        }
    }
}

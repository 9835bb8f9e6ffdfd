/*
 * Reads values from the driver registry key of a display adapter. GetHKRHandle walks the present
 * devices of the display class through SetupAPI and keeps the driver key of the first one holding
 * a DriverStorePathForMDF value. GetRegDriverInfo queries one named value from that key as an int
 * or a string, and closes the key before returning. Each GetRegDriverInfo call repeats the whole
 * device scan.
 */
using Microsoft.Win32;
using PellaRel.ZALSAREL.WinService.LACE.Driver;
using Shared;
using System.Runtime.InteropServices;
using System.Text;

namespace PellaRel.ZALSAREL.WinService.LACE.Registry
{
    internal static class RegistryService
    {
        /// <summary>
        /// DIGCF_PRESENT limits enumeration to devices currently present. DICS_FLAG_GLOBAL with
        /// DIREG_DRV opens the global driver (software) key. KEY_READ and KEY_WRITE are the
        /// standard registry access masks.
        /// </summary>
        private const uint DIGCF_PRESENT = 0x2;
        private const uint DICS_FLAG_GLOBAL = 0x1;
        private const uint DIREG_DRV = 0x2;
        private const uint KEY_READ = 0x20019;
        private const uint KEY_WRITE = 0x20006;

        /// <summary>
        /// Gets a Registry key from this device.
        /// </summary>
        /// <typeparam name="T">Generic type.</typeparam>
        /// <param name="kKeyString">Registry key that contains the Intel iGFX Device Driver settings.
        /// These settings can be overridden with the Intel Control Center interface.</param>
        /// <param name="keyType">Registry key value type.</param>
        public static T? GetRegDriverInfo<T>(string kKeyString, RegistryValueKind keyType) where T : IConvertible
        {
            // For a T other than int or string, or when the key handle is -1, the default of T is
            // returned.
            T? ret = default(T);

            IntPtr hKRHandle = GetHKRHandle();

            IntPtr vPtr = IntPtr.Zero;

            if (hKRHandle.ToInt64() != -1)
            {
                try
                {
                    if (typeof(T) == typeof(int))
                    {
                        int kKeyValue = (int)keyType;

                        int DataSize = sizeof(int);

                        vPtr = Marshal.AllocHGlobal((int)DataSize);

                        // Reads into a 4-byte unmanaged buffer. The type argument goes in as
                        // keyType and is overwritten by the query with the stored type.
                        uint result = (uint)NativeMethods.RegQueryValueEx(
                            hKRHandle, kKeyString, 0, ref kKeyValue,
                            vPtr, ref DataSize);

                        if (result == 0 && vPtr != IntPtr.Zero)
                        {

                            ret = (T)(object)Marshal.ReadInt32(vPtr);
                            Logger.Instance.Info($"{nameof(GetRegDriverInfo)}. Value: {ret}");
                        }
                        else
                        {
                            // A missing value or failed query yields -1 rather than 0, so a caller
                            // testing for 1 treats it as not set.
                            ret = (T)(object)(-1);
                        }
                    }
                    else if (typeof(T) == typeof(string))
                    {
                        StringBuilder objSB = new StringBuilder(260);
                        int DataSize = 0x104;
                        int kKeyValue = (int)RegistryValueKind.String;

                        uint result;
                        result = (uint)NativeMethods.RegQueryValueEx(
                            hKRHandle, kKeyString, 0, ref kKeyValue,
                            objSB, ref DataSize);

                        // DriverDesc is returned as read. Any other string is treated as a path
                        // and normalized by Path.GetFullPath; if that throws, the catch leaves ret
                        // null.
                        if (result == 0 && objSB != null)
                        {
                            if (kKeyString == "DriverDesc")
                            {
                                ret = (T)(object)objSB.ToString();
                            }
                            else
                            {
                                ret = (T)(object)System.IO.Path.GetFullPath(objSB.ToString());
                                Logger.Instance.Info($"GetRegDriverInfo. Driver Install Path: {objSB}");
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    Logger.Instance.Exception($"{nameof(GetRegDriverInfo)}", ex);
                }
                finally
                {
                    // The key opened by GetHKRHandle is always closed here, so no handle outlives
                    // the call.
                    if (hKRHandle != IntPtr.Zero)
                    {
                        NativeMethods.RegCloseKey(hKRHandle);
                    }

                    if (vPtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(vPtr);
                    }
                    hKRHandle = IntPtr.Zero;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the open driver key of the first present display device whose key holds
        /// DriverStorePathForMDF; keys without that value are closed and the scan moves on. With no
        /// match the result is IntPtr.Zero, or -1 when opening the last device's key failed.
        /// GetRegDriverInfo calls it with the default, read-only access.
        /// </summary>
        private static IntPtr GetHKRHandle(bool isInbox = false)
        {
            var hKRHandle = IntPtr.Zero;
            // GUID for Display class
            Guid classGUIDDisplay = NativeConstants.classGUIDDisplay;

            uint desiredAccess = KEY_READ;
            if (isInbox)
            {
                // Inbox Driver
                desiredAccess = KEY_READ | KEY_WRITE;
            }

            // Find the registry Key
            IntPtr hDevInfo = NativeMethods.SetupDiGetClassDevs(ref classGUIDDisplay, 0, IntPtr.Zero, DIGCF_PRESENT);

            if (hDevInfo.ToInt64() != -1)
            {
                SP_DEVINFO_DATA devInfoData = new();
                // SetupDiEnumDeviceInfo requires cbSize to equal the struct's marshalled size.
                devInfoData.cbSize = Marshal.SizeOf(devInfoData);
                uint dwIndex = 0;

                // Stops when SetupDiEnumDeviceInfo returns false, past the last device index.
                while (true == NativeMethods.SetupDiEnumDeviceInfo(hDevInfo, dwIndex, ref devInfoData))
                {
                    hKRHandle = NativeMethods.SetupDiOpenDevRegKey(hDevInfo, ref devInfoData, DICS_FLAG_GLOBAL, 0, DIREG_DRV, desiredAccess);

                    if (hKRHandle.ToInt64() != -1)
                    {
                        var type = 0;
                        var size = 2048;
                        var szData = new StringBuilder(2048);
                        // Only whether the value exists matters; the text read into szData is
                        // discarded.
                        uint result = (uint)NativeMethods.RegQueryValueEx(hKRHandle, "DriverStorePathForMDF", 0, ref type, szData, ref size);

                        if (result == 0)
                        {
                            break; // found it
                        }

                        NativeMethods.RegCloseKey(hKRHandle);

                        hKRHandle = IntPtr.Zero;
                    }
                    else
                    {
                        Logger.Instance.Error("GetHKRHandle: Unable to open RegKey.");
                    }
                    
                    dwIndex++;
                }

                // The device list is destroyed whether or not a matching key was found.
                NativeMethods.SetupDiDestroyDeviceInfoList(hDevInfo);
            }
            return hKRHandle;
        }
    }
}

/*
 * Finds and reads registry keys that hold OEM display defaults. GetHKRHandleForExtensionINF scans
 * the present devices of one setup class and picks the first whose driver key has an "Inst" value.
 * It then moves to that device's parent and opens the parent's device key. If no key is found and
 * a subkey path is given, it opens that path under HKEY_LOCAL_MACHINE instead.
 * GetOEMCustomizationValue and GetOEMDefinedValueForDisplaySettings each take a fresh handle from
 * it, read one 32-bit value and close the handle, so every read opens and closes its own key.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Registry;

using Driver.Native;
using Driver.Native.Model;
using Logging;
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

public static class OEMExtension
{
    /// <summary>
    /// Property keys passed by ref to SetupDiGetDevicePropertyW, which is why they are mutable
    /// statics rather than readonly. The first yields the instance ID later given to
    /// SetupDiOpenDeviceInfo; the second yields the parent's instance ID.
    /// </summary>
    private static DEVPROPKEY DEVPKEY_Device_InstanceId = new DEVPROPKEY { fmtid = new Guid(0x78C34FC8, 0x104A, 0x4ACA, 0x9E, 0xA4, 0x52, 0x4D, 0x52, 0x99, 0x6E, 0x57), pid = 256 };
    private static DEVPROPKEY DEVPKEY_Device_Parent = new DEVPROPKEY { fmtid = new Guid(0x4340A6C5, 0x93FA, 0x4706, 0x97, 0x2C, 0x7B, 0x64, 0x80, 0x08, 0xA5, 0xA7), pid = 8 };

    /// <summary>
    /// Path under HKEY_LOCAL_MACHINE, opened only when the device search returns no key. The names
    /// below are value names read from whichever key is returned.
    /// </summary>
    private const string szDesktopColorLocation = @"Software\Intel\Display\igfxcui\igfxsrvc\DesktopGammaDefault";
    private const string szBrightnessDefault = @"BrightnessDefault";
    private const string szGammaDefault = @"GammaDefault";
    private const string szContrastDefault = @"ContrastDefault";
    private const string szHueDefault = @"HueDefault";
    private const string szSaturationDefault = @"SaturationDefault";
    private const string szDarknessControlDefault = @"DarknessControlDefault";
    private const string szNumGammaBits = @"NumGammaBits";
    private const string szCustomGammaLUTRed = @"CustomGammaLUTRed";
    private const string szCustomGammaLUTGreen = @"CustomGammaLUTGreen";
    private const string szCustomGammaLUTBlue = @"CustomGammaLUTBlue";

    /// <summary>
    /// Returns an open registry handle that the caller must close with RegCloseKey, or IntPtr.Zero
    /// when neither the device search nor the fallback gives one. A null or empty subKey disables
    /// the fallback. bWrite only widens the access mask used for every key opened here.
    /// </summary>
    public static IntPtr GetHKRHandleForExtensionINF(string? subKey, bool bWrite)
    {

        IntPtr hKR = IntPtr.Zero;

        // The setup class decides which devices are scanned; RegistryService is asked again on
        // every call.
        var deviceClassGuid = RegistryService.KeyUnderPrimaryAdapter() ? NativeConstants.classGUIDDisplay : NativeConstants.classGUIDSWC;


        // KEY_READ
        uint openDeviceRegValue = 0x20019;
        if (bWrite)
        {
            // KEY_READ | KEY_WRITE
            openDeviceRegValue = 0x2001F;
        }

        try
        {
            // Flag 2 is DIGCF_PRESENT, so only devices that are present now are listed. Failure
            // returns INVALID_HANDLE_VALUE (-1), not zero, hence the -1 check.
            IntPtr hdle2 = NativeMethods.SetupDiGetClassDevs(ref deviceClassGuid, 0, IntPtr.Zero, 2);
            if (hdle2.ToInt64() != -1)
            {
                SP_DEVINFO_DATA devInfoData;
                devInfoData = new SP_DEVINFO_DATA();
                devInfoData.cbSize = Marshal.SizeOf(devInfoData);
                uint app_ind = 0;
                bool bFoundIgcc = false;
                while (NativeMethods.SetupDiEnumDeviceInfo(hdle2, app_ind, ref devInfoData))
                {
                    // Scope 1 (DICS_FLAG_GLOBAL) with key type 2 (DIREG_DRV) opens the device's
                    // driver key. A failed open returns -1, and that device is skipped without any
                    // close.
                    hKR = NativeMethods.SetupDiOpenDevRegKey(hdle2, ref devInfoData, 1, 0, 2, openDeviceRegValue);
                    if (hKR.ToInt64() != -1)
                    {
                        int pvtType = 0;
                        int pvtSize = 2048;
                        StringBuilder pvtData = new(2048);
                        // The first device whose driver key holds an "Inst" value wins, and the
                        // loop breaks with that key still open. Each key that lacks the value is
                        // closed before the next device is tried.
                        if (0 == NativeMethods.RegQueryValueEx(hKR, "Inst", 0,
                            ref pvtType, pvtData, ref pvtSize) && pvtData != null)
                        {
                            bFoundIgcc = true;
                            break;
                        }
                        NativeMethods.RegCloseKey(hKR);
                        bFoundIgcc = false;
                    }
                    app_ind++;
                }

                // From the matched device, the code reads its instance ID, reopens the device in a
                // new info list, reads its Parent property and opens the parent's key. The
                // 260-byte buffers hold those IDs as UTF-16 text.
                if (hKR != IntPtr.Zero && bFoundIgcc)
                {
                    bFoundIgcc = false;
                    uint type = 0;
                    uint size = 0;
                    uint bufferSize = 260;
                    IntPtr buffer = Marshal.AllocHGlobal((int)bufferSize);

                    NativeMethods.SetupDiGetDevicePropertyW(hdle2, ref devInfoData, ref DEVPKEY_Device_InstanceId, out type, buffer, bufferSize, out size, 0);
                    IntPtr hSubDevInst = NativeMethods.SetupDiCreateDeviceInfoList(Guid.Empty, IntPtr.Zero);

                    if (hSubDevInst != IntPtr.Zero)
                    {
                        SP_DEVINFO_DATA devInfo;
                        devInfo = new SP_DEVINFO_DATA();

                        devInfo.cbSize = Marshal.SizeOf(devInfo);
                        if (NativeMethods.SetupDiOpenDeviceInfo(hSubDevInst, buffer, IntPtr.Zero, 0, devInfo))
                        {
                            uint type_parent = 0;
                            bufferSize = 260;
                            IntPtr buffer_parent = Marshal.AllocHGlobal((int)bufferSize);

                            uint size_parent = 0; 
                            if (NativeMethods.SetupDiGetDevicePropertyW(hSubDevInst, ref devInfo, ref DEVPKEY_Device_Parent, out type_parent, buffer_parent, bufferSize, out size_parent, 0))
                            {
                                SP_DEVINFO_DATA devInfo_parent;
                                devInfo_parent = new SP_DEVINFO_DATA();

                                devInfo_parent.cbSize = Marshal.SizeOf(devInfo_parent);
                                if (NativeMethods.SetupDiOpenDeviceInfo(hSubDevInst, buffer_parent, IntPtr.Zero, 0, devInfo_parent))
                                {
                                    // Key type 1 (DIREG_DEV) opens the parent's hardware key
                                    // rather than a driver key, and this handle takes the place of
                                    // the one found in the loop as the result.
                                    hKR = NativeMethods.SetupDiOpenDevRegKey(hSubDevInst, ref devInfo_parent, 1, 0, 1, openDeviceRegValue);
                                    if (hKR != IntPtr.Zero)
                                    {
                                        bFoundIgcc = true;
                                    }
                                }
                            }
                            Marshal.FreeHGlobal(buffer_parent);
                        }
                        NativeMethods.SetupDiDestroyDeviceInfoList(hSubDevInst);
                    }
                    Marshal.FreeHGlobal(buffer);
                }
                NativeMethods.SetupDiDestroyDeviceInfoList(hdle2);
                // When nothing was found, hKR may still hold -1 from the last failed open or the
                // handle the loop just closed. Resetting it to zero lets the subKey fallback run.
                if (!bFoundIgcc)
                {
                    //If we did not find a handle using setupdi calls then return IntPtr.Zero
                    hKR = IntPtr.Zero;
                }
            }
        }
        catch (Exception ex)
        {
            // Exceptions are only logged; the fallback still runs with whatever hKR holds at that
            // point.
            PellaRel.ZALSAREL.CoreLibrary.Logging.LoggingServices.Instance.WriteLine<RegistryCalls>("GetHKRHandleForExtensionINF. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
        }

        if (hKR == IntPtr.Zero && !string.IsNullOrEmpty(subKey))
        {
            IntPtr opskHKR = IntPtr.Zero;
            // The RegOpenKeyEx status is not checked; the out handle is returned as it comes,
            // opened with the same access mask.
            NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_LOCAL_MACHINE, subKey, 0, openDeviceRegValue, out opskHKR);
            return opskHKR;
        }

        return hKR;
    }

    /// <summary>
    /// Reads a REG_DWORD named keyType from the found key, or from the MediaKeys path when none is
    /// found. It returns 0 when the value is missing or unreadable, so a stored 0 and an absent
    /// value look the same. Example: a stored DWORD of 3 returns 3 and is logged at Info level.
    /// </summary>
    public static int GetOEMCustomizationValue(string keyType)
    {
        int customVal = 0;
        IntPtr hKR = GetHKRHandleForExtensionINF(@"SOFTWARE\Intel\Display\igfxcui\MediaKeys", false);
        IntPtr pvData = IntPtr.Zero;

        // Only -1 is rejected here. A zero handle from a failed fallback still reaches the query,
        // and customVal stays 0 unless the query returns success.
        if (hKR.ToInt64() != -1)
        {
            try
            {
                // Type 4 with a 4-byte size describes a REG_DWORD. pvtSize is in/out and is
                // updated by the query.
                int pvtType = 4;
                int pvtSize = sizeof(System.UInt32);
                pvData = Marshal.AllocHGlobal(pvtSize);

                if (0 == NativeMethods.RegQueryValueEx(hKR, keyType, 0, ref pvtType,
                    pvData, ref pvtSize))
                {
                    if (pvData != IntPtr.Zero)
                    {
                        try
                        {
                            customVal = Marshal.ReadInt32(pvData);
                            PellaRel.ZALSAREL.CoreLibrary.Logging.LoggingServices.Instance.WriteLine<RegistryCalls>("GetOEMCustomizationValue. " + keyType + " Value :" + customVal, LogLevel.Info);
                        }
                        catch (Exception ex)
                        {
                            PellaRel.ZALSAREL.CoreLibrary.Logging.LoggingServices.Instance.WriteLine<RegistryCalls>("GetOEMCustomizationValue. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PellaRel.ZALSAREL.CoreLibrary.Logging.LoggingServices.Instance.WriteLine<RegistryCalls>("GetOEMCustomizationValue. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            finally
            {
                // Closes the handle from GetHKRHandleForExtensionINF and frees the buffer whether
                // the read succeeded or threw.
                if (hKR != IntPtr.Zero)
                {
                    NativeMethods.RegCloseKey(hKR);
                }
                if (pvData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pvData);
                }
                hKR = IntPtr.Zero;
            }
        }
        return customVal;
    }

    /// <summary>
    /// Each of these getters reads one value name under the desktop colour key. Each leaves value
    /// untouched when it returns false, so callers can preset a default.
    /// </summary>
    public static bool GetOEMDefinedValueForDisplayBrightness(ref int value)
    {
        return GetOEMDefinedValueForDisplaySettings(szBrightnessDefault, ref value);
    }

    public static bool GetOEMDefinedValueForDisplayContrast(ref int value)
    {
        return GetOEMDefinedValueForDisplaySettings(szContrastDefault, ref value);
    }

    public static bool GetOEMDefinedValueForDisplayGamma(ref int value)
    {
        return GetOEMDefinedValueForDisplaySettings(szGammaDefault, ref value);
    }

    public static bool GetOEMDefinedValueForDisplayHue(ref int value)
    {
        return GetOEMDefinedValueForDisplaySettings(szHueDefault, ref value);
    }

    public static bool GetOEMDefinedValueForDisplaySaturation(ref int value)
    {
        return GetOEMDefinedValueForDisplaySettings(szSaturationDefault, ref value);
    }

    /// <summary>
    /// Returns true whenever the registry query succeeds, even when reading the buffer throws and
    /// value is forced to 0. Only the first four bytes of the data are read, whatever the stored
    /// type. Example: a DWORD of 50 under GammaDefault gives value 50 and true.
    /// </summary>
    private static bool GetOEMDefinedValueForDisplaySettings(string szSettingsName, ref int value)
    {
        bool dwValueFound = false;
        IntPtr hKR = GetHKRHandleForExtensionINF(szDesktopColorLocation, false);

        if (hKR.ToInt64() != -1)
        {
            // size is the buffer capacity in bytes on the way in and the stored length on the way
            // out. Data longer than 260 bytes makes the query return ERROR_MORE_DATA, so false is
            // returned.
            int size = 260;
            IntPtr pvData = Marshal.AllocHGlobal(size);
            int type = 1;
            if (0 == NativeMethods.RegQueryValueEx(hKR, szSettingsName, 0, ref type, pvData, ref size))
            {
                try
                {
                    value = Marshal.ReadInt32(pvData);
                }
                catch (Exception ex)
                {
                    value = 0;
                    PellaRel.ZALSAREL.CoreLibrary.Logging.LoggingServices.Instance.WriteLine<RegistryCalls>("GetOEMDefinedValueForDisplaySettings. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                }
                dwValueFound = true;
            }
            // Buffer and key are released only on this path. A -1 handle skips the whole block,
            // and nothing is allocated before it.
            Marshal.FreeHGlobal(pvData);
            NativeMethods.RegCloseKey(hKR);
        }
        return dwValueFound;
    }
}

/*
 * Applies and reads an OEM customization that turns off panel self refresh while on AC power.
 * DisablePSRInAC reads the OEM value "PSRDisableInAC". When that value is 1, it disables self
 * refresh on AC for three power plans on each adapter that the escape call reports.
 * GetDisablePSRInACInfo reads a value of the same name as a raw DWORD through the key handle that
 * RegistryService returns.
 */
using System;
using System.Collections.Generic;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Power;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Management;
using Microsoft.Win32;

namespace IGCC.PellaRel.CoreLibrary.Customization
{
    public class PowerCustomization
    {
        public static bool DisablePSRInAC()
        {
            bool result = false;
            EscapeCall dv = new EscapeCall();
            List<GraphicsAdapterInfoPayload> graphicsAdapters = dv.GetGraphicsAdapters(false);
            // Adapters are listed before this check, so they are listed even when the
            // customization is off.
            int myValue = OEMExtension.GetOEMCustomizationValue("PSRDisableInAC");
            if (myValue == 1)
            {
                if (graphicsAdapters != null && graphicsAdapters.Count > 0)
                {
                    foreach (var adapter in graphicsAdapters)
                    {
                        // SetPanelSelfRefresh takes the adapter ID as a string, so the ID is
                        // serialized to JSON for each of the three plan calls.
                        CorePowerManager.SetPanelSelfRefresh(false, PowerPlanTypes.Balanced, PowerCharge.AC, JsonConvert.SerializeObject(adapter.AdapterID));
                        CorePowerManager.SetPanelSelfRefresh(false, PowerPlanTypes.MaximumBatteryLife, PowerCharge.AC, JsonConvert.SerializeObject(adapter.AdapterID));
                        CorePowerManager.SetPanelSelfRefresh(false, PowerPlanTypes.MaximumPerformance, PowerCharge.AC, JsonConvert.SerializeObject(adapter.AdapterID));
                    }
                }
                // The result is true whenever the OEM value is 1, even if no adapters were found
                // and nothing was set.
                result = true;
            }
            return result;
        }

        public static int  GetDisablePSRInACInfo()
        {
            // Stays -1 if the key handle is -1, the query does not succeed, or reading the buffer
            // throws.
            int value = -1;
            IntPtr KeyHandle = RegistryService.GetHKRHandle(false);
            IntPtr KeyValueHandle = System.IntPtr.Zero;

            // A handle of -1 marks a key that could not be opened, and in that case there is
            // nothing to close.
            if (KeyHandle.ToInt64() != -1)
            {
                try
                {
                    // Type 4 is REG_DWORD, and len is the buffer size in bytes. RegQueryValueEx
                    // may overwrite both with what it finds.
                    int dwType = 4;
                    int len = 4;
                    KeyValueHandle = Marshal.AllocHGlobal(len);

                    NativeMethods.WinError ret = NativeMethods.RegQueryValueEx(KeyHandle, "PSRDisableInAC", 0, ref dwType, KeyValueHandle, ref len);
                    if (ret == NativeMethods.WinError.ERROR_SUCCESS)
                    {
                        if (KeyValueHandle != System.IntPtr.Zero)
                        {
                            try
                            {
                                value = (int)Marshal.ReadInt32(KeyValueHandle);
                                LoggingServices.Instance.WriteLine<RegistryCalls>("GetDisablePSRInACInfo. Gaming Value :" + value, LogLevel.Info, null, LogFilters.None);
                            }
                            catch (Exception ex)
                            {
                                LoggingServices.Instance.WriteLine<RegistryCalls>("GetDisablePSRInACInfo. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggingServices.Instance.WriteLine<RegistryCalls>("GetDisablePSRInACInfo. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
                }
                finally
                {
                    // Runs on every path through the try, so the key is closed and the unmanaged
                    // buffer is freed even after an exception.
                    if (KeyHandle != System.IntPtr.Zero)
                        NativeMethods.RegCloseKey(KeyHandle);
                    if (KeyValueHandle != System.IntPtr.Zero)
                        Marshal.FreeHGlobal(KeyValueHandle);
                    KeyHandle = System.IntPtr.Zero;

                }
            }
            return value;
        }
    }   
}

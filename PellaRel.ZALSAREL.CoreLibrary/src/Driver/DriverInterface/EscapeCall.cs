/*
 * Finds which graphics adapter to talk to and returns an escape interface for it, and builds a
 * cached list of adapter descriptions with name, core family, pipe count, GOP version and video
 * memory. The GetEscapeInterface overloads pick an adapter LUID, either from the first active path
 * on an Intel target or from the path matching a display id, then try EscapeCallLegacy and then
 * EscapeCallYangra. A static testing flag makes every overload return the fake interface instead.
 * GetGraphicsAdapters fills the instance list from the connected adapters, names them from
 * registry driver descriptions, fills in each entry through GetGraphicsAdapterInfo and falls back
 * to WMI names. The list stays cached until reset is requested, and GetGraphicsAdapterData
 * serializes it to JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy;
using PellaRel.ZALSAREL.CoreLibrary.Testing;
using Microsoft.Win32;


using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

using Newtonsoft.Json;
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    public class EscapeCall
    {
        /// <summary>
        /// Cache shared by GetGraphicsAdapters and GetGraphicsAdapterData. The same list instance
        /// is returned to callers, so they see it cleared and refilled when a later call passes
        /// reset.
        /// </summary>
        private List<GraphicsAdapterInfoPayload> gfxAdapters = new List<GraphicsAdapterInfoPayload>();
        public const UInt16 CUI_ESCAPE_VERSION = 0x2;
        public const UInt16 CUI_ESCAPE_FILE_VERSION = 0x1;
        /// <summary>
        /// When true, every GetEscapeInterface overload returns FakeEscapeInterface.Instance
        /// without reading display config or probing hardware. Being static, it applies to all
        /// instances, including the ones GetSystemInformation creates.
        /// </summary>
        private static bool _testingMode = false;


        /// <summary>
        /// If no active path is on an Intel adapter, the default-constructed LUID from GetAdapterID
        /// is passed to QueryEscapeInterface unchanged.
        /// </summary>
        public IEscapeInterface GetEscapeInterface()
        {
            if (_testingMode)
            {
                return FakeEscapeInterface.Instance;
            }
            LUID AdapterID;
            AdapterID = GetAdapterID();
            return QueryEscapeInterface(AdapterID);
        }

        public IEscapeInterface GetEscapeInterface(int displayID)
        {
            if (_testingMode)
            {
                return FakeEscapeInterface.Instance;
            }
            LUID AdapterID;
            AdapterID = GetAdapterID(displayID);
            return QueryEscapeInterface(AdapterID);
        }

        public IEscapeInterface GetEscapeInterface(LUID AdapterID)
        {
            if (_testingMode)
            {
                return FakeEscapeInterface.Instance;
            }
            return QueryEscapeInterface(AdapterID);
        }

        /// <summary>
        /// Takes only active paths and returns the adapter LUID of the first path whose target id
        /// IsIntelAdapter accepts, stopping at that match. A nonzero status or no match gives back
        /// new LUID(). The one-element arrays are passed by ref, so the loop walks whatever arrays
        /// the call leaves in them.
        /// </summary>
        public LUID GetAdapterID()
        {
            LUID retVal;
            retVal = new LUID();
            QueryDisplayFlags QDCFlags = QueryDisplayFlags.OnlyActivePaths;
            DCPathInfo[] pathInfo = new DCPathInfo[1];
            DCModeInfo[] modeInfo = new DCModeInfo[1];
            UInt32 status = (UInt32)DisplayManager.Instance.GetDisplayConfig(QDCFlags, ref pathInfo, ref modeInfo);
            if (status == 0)
            {
                foreach (DCPathInfo dcDetails in pathInfo)
                {
                    DCPathInfo pathIndex = dcDetails;
                    if (DisplayManager.Instance.IsIntelAdapter((int)pathIndex.targetInfo.id))
                    {
                        retVal = pathIndex.targetInfo.adapterId;
                        break;
                    }
                }
            }
            return retVal;

        }

        /// <summary>
        /// Forwards reset, so true re-enumerates adapters before serializing instead of reusing the
        /// cache.
        /// </summary>
        public string GetGraphicsAdapterData(bool reset = false)
        {
            return JsonConvert.SerializeObject(GetGraphicsAdapters(reset));
        }

        public List<GraphicsAdapterInfoPayload> GetGraphicsAdapters(bool reset = false)
        {
            // An empty list counts as not cached, so an enumeration that found nothing or failed
            // earlier is tried again on the next call.
            if (!reset && gfxAdapters.Count > 0)
            {
                return gfxAdapters;
            }

            try
            {
                // The field is passed by ref, so the list used from here on is whatever
                // GfxDeviceAdapter leaves in it.
                GfxDeviceAdapter.GetConnectedAdapters(ref gfxAdapters);

                // Key 0 of this dictionary names the integrated adapter. Keys from 1 upward go to
                // discrete Intel adapters in enumeration order. With three discrete adapters and
                // keys 0 to 2 only, the first two get keys 1 and 2, and the third logs an error
                // and keeps its current name.
                Dictionary<int, string> strAdapterDesc = RegistryService.GetRegDriverInfoGPU("DriverDesc", RegistryValueKind.String);
                int iGPUCnt = 1;
                foreach (var adapter in gfxAdapters)
                {
                    if (adapter.bIntelAdapter == true)
                    {
                        if (adapter.PciLocation.Type == AdapterType.Integrated)
                        {
                            // If key 0 is missing, the indexer throws KeyNotFoundException. The
                            // outer catch then logs it and the remaining steps for all adapters
                            // are skipped.
                            adapter.AdapterName = strAdapterDesc[0];
                        }                        
                        else if (adapter.PciLocation.Type == AdapterType.IntelDiscrete)
                        {
                            if (strAdapterDesc.ContainsKey(iGPUCnt))
                            {
                                adapter.AdapterName = strAdapterDesc[iGPUCnt];
                                iGPUCnt++;
                            }
                            else
                            {
                                LoggingServices.Instance.WriteLine<DisplayInfo>("Number of intel adapters found is more than number of strings found", LogLevel.Error);
                            }
                        }
                        else
                        {
                            LoggingServices.Instance.WriteLine<DisplayInfo>("Something went wrong with getting proper adapter type", LogLevel.Error);
                        }
                    }
                }

                // Copied to an array so each element can be passed by ref to
                // GetGraphicsAdapterInfo along with its position.
                GraphicsAdapterInfoPayload[] tmpAdapters = gfxAdapters.ToArray();
                for (int i = 0; i < gfxAdapters.Count; i++)
                {

                    GetGraphicsAdapterInfo(tmpAdapters[i].AdapterID, ref tmpAdapters[i], i);
                }
                // The list is rebuilt from the array in the same order. An exception after this
                // point returns a partly refilled list.
                gfxAdapters.Clear();
                foreach (GraphicsAdapterInfoPayload gfxAdapteretrieved in tmpAdapters)
                {
                    // Names still empty after the registry step, such as an Intel adapter with no
                    // matching description, are looked up by device id in WMI
                    // Win32_VideoController. If that is also empty, the device id is used: "1234"
                    // gives "Unknown 1234".
                    if (string.IsNullOrEmpty(gfxAdapteretrieved.AdapterName))
                    {
                        WindowsManagementObject win32MgntObj = new WindowsManagementObject(gfxAdapteretrieved.DeviceID);
                        gfxAdapteretrieved.AdapterName = win32MgntObj.GetManagementObjectString("Win32_VideoController", "Name");
                        if(string.IsNullOrEmpty(gfxAdapteretrieved.AdapterName))
                        {
                             gfxAdapteretrieved.AdapterName = "Unknown " + gfxAdapteretrieved.DeviceID;
                        }
                    }
                    gfxAdapters.Add(gfxAdapteretrieved);
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, and the field is returned in whatever state it reached.
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetGraphicsAdapters: Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return gfxAdapters;
        }

        /// <summary>
        /// Intel adapters get AdapterID set from the parameter, then family, pipes and GOP version
        /// from the escape system information, and only when that call reports Success. Other
        /// adapters get their name from WMI instead. Both kinds then have "(R)" replaced and video
        /// memory filled in.
        /// </summary>
        public void GetGraphicsAdapterInfo(LUID adapterID, ref GraphicsAdapterInfoPayload gfxAdaptereInfo, int index)
        {
            try
            {
                if (gfxAdaptereInfo != null)
                {
                    if (gfxAdaptereInfo.bIntelAdapter == true)
                    {
                        gfxAdaptereInfo.AdapterID = adapterID;

                        //get system core  information
                        GCPSystemInformation gcpSystemInformation = new GCPSystemInformation();
                        NativeMethods.NTStatus status = GetSystemInformation(adapterID, ref gcpSystemInformation);
                        if (status == NativeMethods.NTStatus.Success)
                        {
                            gfxAdaptereInfo.GenCoreFamily = GetCoreFamily(gcpSystemInformation);
                            gfxAdaptereInfo.ProductFamily = gcpSystemInformation.GcpPlatformInfo.ProductFamily;
                            // A device id of "4905" overrides the reported product family with
                            // IGFX_DG1. GenCoreFamily was already derived from the reported family
                            // on the line above, so it is unaffected.
                            if(gfxAdaptereInfo.DeviceID == "4905") //DG1 Harcode
                            {
                                gfxAdaptereInfo.ProductFamily = GFX_PRODUCT_FAMILY.IGFX_DG1;
                            }
                            gfxAdaptereInfo.MaxSupportedPipes = GetMaxSupportedPipes(gcpSystemInformation);
                            gfxAdaptereInfo.GfxGOPVersion = gcpSystemInformation.GOPVersion;
                        }
                    }
                    else
                    {
                        WindowsManagementObject win32MgntObj = new WindowsManagementObject(gfxAdaptereInfo.DeviceID);
                        gfxAdaptereInfo.AdapterName = win32MgntObj.GetManagementObjectString("Win32_VideoController", "Name");
                    }

                    if (!string.IsNullOrEmpty(gfxAdaptereInfo.AdapterName))
                    {
                        // Turns text like "Name(R) Graphics" into "Name® Graphics". The check
                        // keeps Replace from being called on a null name.
                        gfxAdaptereInfo.AdapterName = gfxAdaptereInfo.AdapterName.Replace("(R)", "®");
                    }

                    //Get the Video Memory
                    VideoMemoryInfo videoMemoryInfo = new VideoMemoryInfo()
                    {
                        SharedVidMemorySize = 0,
                        IsSharedVidMemoryInMB = false,
                        DedicatedVidMemorySize = 0,
                        IsDedicatedVidMemoryinMB = false
                    };
                    // Runs for every adapter, non-Intel ones included, using the entry's own
                    // AdapterID. If the escape query failed, GenCoreFamily keeps whatever value
                    // the entry already had.
                    GetVideoMemory(gfxAdaptereInfo.GenCoreFamily, gfxAdaptereInfo.AdapterID, ref videoMemoryInfo);

                    gfxAdaptereInfo.VideoMemoryInfo = videoMemoryInfo;
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetGraphicsAdapterInfo: Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
        }

        /// <summary>
        /// Stays CommandFailed if an exception is thrown before the interface call returns. A
        /// non-Success result leaves systemInformation as the interface left it.
        /// </summary>
        public NativeMethods.NTStatus GetSystemInformation(LUID adapterID, ref GCPSystemInformation systemInformation)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.CommandFailed;
            try
            {
                // A new instance is used only to pick the interface, so this instance's adapter
                // cache plays no part. The testing flag still applies through the static field.
                EscapeCall escapeCall = new EscapeCall();
                IEscapeInterface escapeInterface = escapeCall.GetEscapeInterface(adapterID);
                status = escapeInterface.GetSystemInformation(ref systemInformation);
                if (status != NativeMethods.NTStatus.Success)
                {
                    LoggingServices.Instance.WriteLine<DisplayInfo>("GetSystemInformation: returned Error", LogLevel.Error);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetSystemInformation: Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return status;
        }

        public int GetMaxSupportedPipes(GCPSystemInformation systemInformation)
        {
            // Gen9 and Gen11 families keep 3. Gen12 and anything GetCoreFamily ranks at or above
            // it take MaxSupportedPipes from platform info. If an exception occurs, 3 is returned.
            Int32 retVal = 3;	// Platforms till Gen11
            try
            {
                if (GetCoreFamily(systemInformation) >= CoreFamily.Gen12)
                {
                    retVal = systemInformation.GcpPlatformInfo.MaxSupportedPipes;
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>("GetMaxSupportedPipes: Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return retVal;
        }

        /// <summary>
        /// Does nothing when videoMemoryInfo is null. Sizes below 1073741824 bytes (2^30) are
        /// reported in MB with the flag set, otherwise in GB. For example, 536870912 bytes gives
        /// 512 MB, and 8589934592 bytes gives 8 GB.
        /// </summary>
        public void GetVideoMemory(CoreFamily GenCoreFamily, LUID adapterID, ref VideoMemoryInfo videoMemoryInfo)
        {
            if (videoMemoryInfo != null)
            {
                try
                {
                    D3DKMT_SEGMENTSIZEINFO videoMemoryQuery = GfxDeviceAdapter.QueryAdapterMemoryInfo(adapterID);
                    ulong SharedMemory = videoMemoryQuery.SharedSystemMemorySize;
                    ulong DedicatedMemory = videoMemoryQuery.DedicatedVideoMemorySize;

                    videoMemoryInfo.IsSharedVidMemoryInMB = (SharedMemory < 1073741824ul);
                    videoMemoryInfo.SharedVidMemorySize = videoMemoryInfo.IsSharedVidMemoryInMB ? BytesToMegabytes(SharedMemory) : BytesToGigabytes(SharedMemory);

                    videoMemoryInfo.IsDedicatedVidMemoryinMB = (DedicatedMemory < 1073741824ul);
                    videoMemoryInfo.DedicatedVidMemorySize = videoMemoryInfo.IsDedicatedVidMemoryinMB ? BytesToMegabytes(DedicatedMemory) : BytesToGigabytes(DedicatedMemory);


                }

                catch (Exception e)
                {
                    // On any query or conversion failure, both sizes and both unit flags are reset
                    // to the zero state the caller started with.
                    videoMemoryInfo.SharedVidMemorySize = 0;
                    videoMemoryInfo.IsSharedVidMemoryInMB = false;
                    videoMemoryInfo.DedicatedVidMemorySize = 0;
                    videoMemoryInfo.IsDedicatedVidMemoryinMB = false;
                    LoggingServices.Instance.WriteLine<DisplayInfo>("GetVideoMemory: Exception:" + e.Message + e.InnerException, LogLevel.Error);
                }
            }
        }

        /// <summary>
        /// Adds VirtualModeAware to the active-path query and matches the target id, widened to
        /// long, against displayID. There is no break, so if several paths share the id the last
        /// one wins. With no match, the default LUID is returned.
        /// </summary>
        public LUID GetAdapterID(int displayID)
        {
            LUID retVal;
            retVal = new LUID();
            QueryDisplayFlags QDCFlags = QueryDisplayFlags.OnlyActivePaths | QueryDisplayFlags.VirtualModeAware;
            DCPathInfo[] pathInfo = new DCPathInfo[1];
            DCModeInfo[] modeInfo = new DCModeInfo[1];
            UInt32 status = (UInt32)DisplayManager.Instance.GetDisplayConfig(QDCFlags, ref pathInfo, ref modeInfo);
            if (status == 0)
            {
                foreach (DCPathInfo dcDetails in pathInfo)
                {
                    DCPathInfo pathIndex = dcDetails;
                    if ((long)pathIndex.targetInfo.id == displayID)
                    {
                        retVal = pathIndex.targetInfo.adapterId;
                    }
                }
            }

            return retVal;
        }
        /// <summary>
        /// Listed families map directly. Unlisted ones fall to the default branch, which compares
        /// enum order: below IGFX_ICELAKE is Gen9, below IGFX_TIGERLAKE_LP is Gen11, and anything
        /// else is Gen12. Every branch assigns a value, so GenUnknown is never returned.
        /// </summary>
        public CoreFamily GetCoreFamily(GCPSystemInformation systemInformation)
        {
            CoreFamily generationCoreFamily = CoreFamily.GenUnknown;
            switch (systemInformation.GcpPlatformInfo.ProductFamily)
            {
                case GFX_PRODUCT_FAMILY.IGFX_SKYLAKE:
                case GFX_PRODUCT_FAMILY.IGFX_KABYLAKE:
                case GFX_PRODUCT_FAMILY.IGFX_COFFEELAKE:
                case GFX_PRODUCT_FAMILY.IGFX_WILLOWVIEW:
                case GFX_PRODUCT_FAMILY.IGFX_BROXTON:
                case GFX_PRODUCT_FAMILY.IGFX_GEMINILAKE:
                case GFX_PRODUCT_FAMILY.IGFX_GLENVIEW:
                case GFX_PRODUCT_FAMILY.IGFX_GOLDWATERLAKE:
                case GFX_PRODUCT_FAMILY.IGFX_CANNONLAKE:
                case GFX_PRODUCT_FAMILY.IGFX_CNX_G:
                    generationCoreFamily = CoreFamily.Gen9;
                    break;

                //Gen 11 Below
                case GFX_PRODUCT_FAMILY.IGFX_ICELAKE:
                case GFX_PRODUCT_FAMILY.IGFX_ICELAKE_LP:
                case GFX_PRODUCT_FAMILY.IGFX_LAKEFIELD:
                case GFX_PRODUCT_FAMILY.IGFX_JASPERLAKE:
                case GFX_PRODUCT_FAMILY.IGFX_ROCKETLAKE:
                case GFX_PRODUCT_FAMILY.IGFX_38:
                case GFX_PRODUCT_FAMILY.IGFX_39:
                case GFX_PRODUCT_FAMILY.IGFX_40:
                    generationCoreFamily = CoreFamily.Gen11;
                    break;

                //Gen 12 Below
                case GFX_PRODUCT_FAMILY.IGFX_TIGERLAKE_LP:
                case GFX_PRODUCT_FAMILY.IGFX_TIGERLAKE_HP:
                case GFX_PRODUCT_FAMILY.IGFX_DG1:
                case GFX_PRODUCT_FAMILY.IGFX_37:
                case GFX_PRODUCT_FAMILY.IGFX_1271:
                    generationCoreFamily = CoreFamily.Gen12;
                    break;

                default:
                    if (systemInformation.GcpPlatformInfo.ProductFamily < GFX_PRODUCT_FAMILY.IGFX_ICELAKE)
                    {
                        generationCoreFamily = CoreFamily.Gen9;
                    }
                    else if (systemInformation.GcpPlatformInfo.ProductFamily < GFX_PRODUCT_FAMILY.IGFX_TIGERLAKE_LP)
                    {
                        generationCoreFamily = CoreFamily.Gen11;
                    }
                    else
                    {
                        generationCoreFamily = CoreFamily.Gen12;
                    }
                    break;
            }
            return generationCoreFamily;
        }

        /// <summary>
        /// The first implementation whose DetectHardware returns Success is used, with Legacy tried
        /// before Yangra. If neither succeeds, the Yangra instance is still returned after logging.
        /// An exception returns whichever instance was last assigned, or null if the Legacy
        /// constructor threw.
        /// </summary>
        private IEscapeInterface QueryEscapeInterface(LUID AdapterID)
        {
            IEscapeInterface retVal = null;
            try
            {
                retVal = new EscapeCallLegacy(AdapterID);
                if (retVal.DetectHardware() == NativeMethods.NTStatus.Success)
                {
                    return retVal;
                }
                retVal = new EscapeCallYangra(AdapterID);
                if (retVal.DetectHardware() == NativeMethods.NTStatus.Success)
                {
                    return retVal;
                }

                LoggingServices.Instance.WriteLine<GraphicsAdapterInfoPayload>("GetEscapeInterface: Found no valid driver for intel hardware hardware.", LogLevel.Error);

            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<GraphicsAdapterInfoPayload>("GetEscapeInterface. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return retVal;
        }

        /// <summary>
        /// Math.Round uses its default midpoint-to-even rounding, so exactly 2.5 MiB gives 2 and
        /// 3.5 MiB gives 4.
        /// </summary>
        private uint BytesToMegabytes(ulong bytes)
        {
            return (uint)Math.Round(bytes / 1024.0 / 1024.0);
        }

        /// <summary>
        /// Callers use this only for sizes of at least 1 GiB. Rounding means 1.6 GiB is reported as
        /// 2 and 1.4 GiB as 1.
        /// </summary>
        private uint BytesToGigabytes(ulong bytes)
        {
            return (uint)Math.Round(bytes / 1024.0 / 1024.0 / 1024.0);
        }

    }
}

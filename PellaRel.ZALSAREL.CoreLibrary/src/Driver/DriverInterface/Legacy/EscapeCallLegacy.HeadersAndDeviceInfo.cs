/*
 * Wraps display, custom-mode, 3D-settings and version requests for one graphics adapter behind
 * IEscapeInterface, turning most of them into driver escapes or registry reads and writes. Display
 * queries get a GFX_ESCAPE_HEADER from GetDisplayHeader and fill an argument struct. Both go, with
 * AdapterID, to DriverInterface.InvokeDriverEscape, which returns results in that same struct
 * passed by ref. Removing a custom mode first uses FindCustomResolutions and
 * ConvertDetailModeToStandardMode, then packs a parameter struct and the matching modes into one
 * raw buffer. DetectHardware stores the versions the driver reports in m_escapeVersion, which the
 * instance keeps between calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Power.Model;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy
{
    public partial class EscapeCallLegacy : IEscapeInterface
    {
        uint COM_NO_ERROR = 1;
        public LUID AdapterID { get; set; }

        readonly uint NumModesPerPath = 3;

        /// <summary>
        /// Starts with an escape version that is not 2, so if GetEscapeVersion does not overwrite
        /// it, the version check in DetectHardware does not match. After DetectHardware runs, it
        /// holds whatever versions the driver reported.
        /// </summary>
        CUI_ESC_GET_VERSION_ARGS m_escapeVersion
            = new CUI_ESC_GET_VERSION_ARGS()
            {
                EscapeVersion = 65535,
                FileVersion = 1,
            };

        /// <summary>
        /// Row-major 3x3 matrix applied to an RGB column vector. The first row sums to 1.0 (0.2126
        /// + 0.7152 + 0.0722) and each of the other rows sums to 0, so a gray input with r = g = b
        /// maps to Y = r and both chroma terms = 0.
        /// </summary>
        readonly float[,] RGB_To_YUV_709 = new float[,] {
                                                     { 0.2126f , 0.7152f , 0.0722f},
                                                     { -0.1146f, -0.3854f, 0.5f},
                                                     { 0.5f    , -0.4542f,-0.0458f}
                                                };

        /// <summary>
        /// Every row starts with 1, so Y passes straight into R, G and B. With both chroma inputs
        /// at 0, the output is R = G = B = Y, which undoes the gray case of RGB_To_YUV_709.
        /// </summary>
        readonly float[,] YUV_To_RGB_709 = new float[,] {
                                                    { 1, 0.000000f, 1.5748f},
                                                    { 1,-0.187300f,-0.4681f},
                                                    { 1, 1.855600f, 0}
                                              };

        /// <summary>
        /// Same layout as YUV_To_RGB_709, with a leading 1 in every row, but with its own chroma
        /// weights. Zero chroma still gives R = G = B = Y.
        /// </summary>
        readonly float[,] YUV_To_RGB_601 = new float[,] {
                                                    { 1, 0.000000f, 1.402f},
                                                    { 1,-0.344100f,-0.7141f},
                                                    { 1, 1.772000f, 0}
                                          };

        /// <summary>
        /// Its second row equals the first row of RGB_To_YUV_709, so the XYZ Y it produces equals
        /// the luma of that matrix for the same RGB input.
        /// </summary>
        readonly float[,] XYZ_709SOURCEGAMUT = new float[,] {     
                                                    { 0.4124f, 0.3576f, 0.1805f},
                                                    { 0.2126f, 0.7152f, 0.0722f},
                                                    { 0.0193f, 0.1192f, 0.9502f}
                                              };

        /// <summary>
        /// Keyed by a (charge, plan) tuple. Tuple compares by value, so two separately created
        /// tuples with the same pair find the same entry.
        /// </summary>
        Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> _enabledFeatures = new Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features>();
        Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features> _supportedFeatures = new Dictionary<Tuple<PowerCharge, PowerPlanTypes>, Power_Features>();
        PowerDataLegacy.PWRCONS_USER_POWER_PLAN _currentPlan = PowerDataLegacy.PWRCONS_USER_POWER_PLAN.PWRCONS_PLAN_BEST_POWER_SAVINGS;
        PowerDataLegacy.PWRCONS_PWR_SRC _currentPowerSrc = PowerDataLegacy.PWRCONS_PWR_SRC.PWRCONS_PWR_DC;
        /// <summary>
        /// The adapter LUID stored here is passed to every InvokeDriverEscape call in this class,
        /// so an instance only ever talks to one adapter.
        /// </summary>
        public EscapeCallLegacy(LUID adapterID)
        {
            AdapterID = adapterID;
        }
        #region Driver Common Escape

        /// <summary>
        /// The minor code is the raw numeric value of the CUI_COM_FUNCTIONS member, so that enum's
        /// values must match the driver's function numbers. The versions 2 and 1 are the same pair
        /// DetectHardware expects the driver to report.
        /// </summary>
        public GFX_ESCAPE_HEADER GetDisplayHeader(CUI_COM_FUNCTIONS escapeFunc)
        {
            return new GFX_ESCAPE_HEADER()
            {
                ulMajorEscapeCode = 1,
                usEscapeVersion = 2,
                usFileVersion = 1,
                uiMinorEscapeCode = (uint)escapeFunc
            };
        }

        /// <summary>
        /// Differs from GetDisplayHeader only in major code 16, and it takes its minor code from
        /// PC_ESCAPE_OPERATION instead.
        /// </summary>
        public GFX_ESCAPE_HEADER GetPowerHeaderEvent(PC_ESCAPE_OPERATION escapeFunc)
        {
            return new GFX_ESCAPE_HEADER()
            {
                usEscapeVersion = 2,
                usFileVersion = 1,
                ulMajorEscapeCode = 16,
                uiMinorEscapeCode = (uint)escapeFunc
            };
        }

        /// <summary>
        /// Reads the buffer as whole 64-bit words and adds them up. BufferSize is divided by 8 with
        /// integer division, so leftover bytes are skipped. For example, BufferSize 20 reads two
        /// words and ignores the last 4 bytes. The ulong sum wraps on overflow, and only its low 32
        /// bits are returned.
        /// </summary>
        public uint SumOfBufferData(IntPtr pBuffer, ulong BufferSize)
        {
            ulong i;
            ulong SumOfEntries = 0;
            long pCurBuff = pBuffer;
            UInt64 BufSize = (BufferSize / (UInt64)Marshal.SizeOf(typeof(Int64)));
            SumOfEntries = 0;
            for (i = 0; i < BufSize; i++)
            {
                SumOfEntries = SumOfEntries + (UInt64)Marshal.ReadInt64(new IntPtr(pCurBuff));
                pCurBuff += sizeof(Int64);
            }
            return (uint)SumOfEntries;
        }

        /// <summary>
        /// Returns a JSON string in every case, including failure, so callers must check Success
        /// and HDMIConstants rather than catch exceptions.
        /// </summary>
        public string GetDisplayHDMIInfo(UInt32 DisplayId)
        {
            HDMIData hdmiData = new HDMIData();
            try
            {
                // INVALID is set before the escape. When the escape fails or throws, the JSON
                // carries it, and Success keeps its default.
                hdmiData.HDMIConstants = HDMIConstants.INVALID;

                var data = new CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS();
                GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_QUERY_DISPLAY_DETAILS);
                data.ulDisplayUID = DisplayId;

                // A return of 0 means the escape succeeded. Only then are the port fields in data
                // read.
                if (DriverInterface<CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS>.InvokeDriverEscape(this.AdapterID, gfxHeader, ref data) == 0)
                {
                    hdmiData.Success = true;

                    // Only the CUI_ESC_INTHDMIB_PORT type counts as HDMI; every other port type
                    // reports HDMI_NOTPRESENT.
                    if (data.ePortType == CUI_ESC_PORT_TYPES.CUI_ESC_INTHDMIB_PORT)
                    {
                        hdmiData.HDMIConstants = HDMIConstants.HDMI_PRESENT;
                    }
                    else
                    {
                        hdmiData.HDMIConstants = HDMIConstants.HDMI_NOTPRESENT;
                    }
                }
                
            }
            catch (Exception exception)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("GetDisplayHDMIInfo - Gen9" + exception.Message, LogLevel.Error);
            }

            return JsonConvert.SerializeObject(hdmiData);
        }
        /// <summary>
        /// Uses the same display-details escape as GetDisplayHDMIInfo but reads the monitor HDCP
        /// version. It also returns JSON even when the escape fails or throws.
        /// </summary>
        public string GetDisplayHDCPInfo(UInt32 DisplayId)
        {
            HDCPData hdmiData = new HDCPData();
            try
            {
                hdmiData.HDCPConstants = HDCPConstants.INVALIDHDCPVERSION;

                var data = new CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS();
                GFX_ESCAPE_HEADER gfxHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_QUERY_DISPLAY_DETAILS);
                data.ulDisplayUID = DisplayId;

                if (DriverInterface<CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS>.InvokeDriverEscape(this.AdapterID, gfxHeader, ref data) == 0)
                {
                    hdmiData.Success = true;
                    // Any version the switch does not know, including values added to the enum
                    // later, falls to default and reports INVALIDHDCPVERSION.
                    switch (data.stDisplayDeviceCaps.stDiagInfo.HdcpVersionInfo.MonitorHdcpVersion)
                    {
                        case CUI_ESC_HDCP_VERSION.CUI_ESC_INVALIDHDCPVERSION:
                            hdmiData.HDCPConstants = HDCPConstants.INVALIDHDCPVERSION;
                            break;
                        case CUI_ESC_HDCP_VERSION.CUI_ESC_HDCP1_4:
                            hdmiData.HDCPConstants = HDCPConstants.HDCP1_4;
                            break;
                        case CUI_ESC_HDCP_VERSION.CUI_ESC_HDCP2_2:
                            hdmiData.HDCPConstants = HDCPConstants.HDCP2_2;
                            break;
                        default:
                            hdmiData.HDCPConstants = HDCPConstants.INVALIDHDCPVERSION;
                            break;
                    }
                }

            }
            catch (Exception exception)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("IsHDCPSupported - Gen9" + exception.Message, LogLevel.Error);
            }

            return JsonConvert.SerializeObject(hdmiData);
        }

        #endregion //Driver Common Escape
        /// <summary>
        /// Converts the caller's basic or advanced mode into the driver's standard or detailed
        /// form, tags the union type, and sends SB_ESC_ADD_CUSTOM_MODE.
        /// </summary>
        public DispModeError AddCustomResolution(EscapeCustomMode escapeCustomMode)
        {
            DispModeError ret;

            DisplayDataLegacy.CUI_ESC_ADD_CUSTOM_MODE_ARGS escAddCustomModeArgs = new DisplayDataLegacy.CUI_ESC_ADD_CUSTOM_MODE_ARGS()
            {
                ulDisplayID = escapeCustomMode.displayID
            };

            // Any mode type other than these two returns BadParam before any escape is sent.
            if (escapeCustomMode.modeType == CustomModeType.Gen9_BasicCustomMode)
            {
                DisplayDataLegacy.CUI_ESC_STANDARD_CUSTOM_MODE standardMode = new DisplayDataLegacy.CUI_ESC_STANDARD_CUSTOM_MODE();

                standardMode.Set(escapeCustomMode.gen9BasicMode);

                escAddCustomModeArgs.stCustomMode.eCustomModeType = DisplayDataLegacy.CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE;
                escAddCustomModeArgs.stCustomMode.SetStandardMode(standardMode);
            }
            else if (escapeCustomMode.modeType == CustomModeType.Gen9_AdvanceCustomMode)
            {
                DisplayDataLegacy.CUI_ESC_DETAILED_CUSTOM_MODE detailedMode = new DisplayDataLegacy.CUI_ESC_DETAILED_CUSTOM_MODE();

                detailedMode.Set(escapeCustomMode.gen9AdvancedMode);

                escAddCustomModeArgs.stCustomMode.eCustomModeType = DisplayDataLegacy.CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE;
                escAddCustomModeArgs.stCustomMode.SetDetailedMode(detailedMode);
            }
            else
            {
                // Custom type not defined
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("AddCustomResolution. Invalid Input", LogLevel.Debug);
                ret = DispModeError.BadParam;
                return ret;
            }

            var gfxHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_ADD_CUSTOM_MODE);
            // The escape's own return value is not checked here; success or failure is read from
            // eReturnValue, which the driver writes back into the args struct.
            DriverInterface<DisplayDataLegacy.CUI_ESC_ADD_CUSTOM_MODE_ARGS>.InvokeDriverEscape(this.AdapterID, gfxHeader, ref escAddCustomModeArgs);
            if (escAddCustomModeArgs.eReturnValue != 0)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("AddCustomResolution. Error Code = " + escAddCustomModeArgs.eReturnValue.ToString(), LogLevel.Debug);
                // A nonzero driver code is passed to GetDisplayError to turn it into a
                // DispModeError.
                ret = GetDisplayError(escAddCustomModeArgs.eReturnValue);
            }
            else
            {
                ret = DispModeError.Successful;
            }
            
            return ret;
        }

        /// <summary>
        /// Returns how many of the display's custom modes have the given resolution and copies them
        /// into foundModes. Refresh rate and the other fields are not compared, so several modes of
        /// the same size can all match. With no match, foundModes keeps its incoming length and the
        /// count is 0.
        /// </summary>
        int FindCustomResolutions(int displayID, ushort width, ushort height, ref DisplayDataLegacy.CUI_ESC_CUSTOM_MODE[] foundModes)
        {
            int foundModeCount = 0;

            DisplayDataLegacy.CUI_ESC_CUSTOM_MODE[] outCustomModes = new DisplayDataLegacy.CUI_ESC_CUSTOM_MODE[1];
            uint numCustomModes;
            // numCustomModes bounds the loop below, so after this call outCustomModes must hold at
            // least that many entries.
            numCustomModes = QueryCustomModesFromDriver(displayID, ref outCustomModes);

            for (int modeIndex = 0; modeIndex < numCustomModes; modeIndex++)
            {
                if (outCustomModes[modeIndex].eCustomModeType == DisplayDataLegacy.CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE)
                {
                    var stdMode = outCustomModes[modeIndex].GetStandardMode();
                    // Standard modes compare usXRes/usYRes, and detailed modes compare their
                    // active sizes. For example, a standard 1920x1080 mode and a detailed mode
                    // with HActive 1920 and VActive 1080 both match 1920x1080, giving a count of
                    // 2.
                    if (stdMode.usXRes == width && stdMode.usYRes == height)
                    {
                        // The array grows by one element per match, so its length equals the match
                        // count once at least one mode is found.
                        Array.Resize(ref foundModes, foundModeCount + 1);
                        foundModes[foundModeCount].eCustomModeType = DisplayDataLegacy.CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE;
                        foundModes[foundModeCount].SetStandardMode(stdMode);
                        foundModeCount++;
                    }
                }
                else if (outCustomModes[modeIndex].eCustomModeType == DisplayDataLegacy.CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE)
                {
                    var detMode = outCustomModes[modeIndex].GetDetailedMode();
                    if (detMode.usHActive == width && detMode.usVActive == height)
                    {
                        Array.Resize(ref foundModes, foundModeCount + 1);
                        foundModes[foundModeCount].eCustomModeType = DisplayDataLegacy.CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE;
                        foundModes[foundModeCount].SetDetailedMode(detMode);
                        foundModeCount++;
                    }
                }
            }

            return foundModeCount;
        }

        /// <summary>
        /// Rewrites only the first modeCount entries, in place. Entries whose type is neither
        /// standard nor detailed are left unchanged.
        /// </summary>
        void ConvertDetailModeToStandardMode(ref DisplayDataLegacy.CUI_ESC_CUSTOM_MODE[] modeData, int modeCount)
        {
            for (int modeIndex = 0; modeIndex < modeCount; modeIndex++)
            {
                if (modeData[modeIndex].eCustomModeType == DisplayDataLegacy.CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE)
                {
                    // Already standard mode
                    continue;
                }
                else if (modeData[modeIndex].eCustomModeType == DisplayDataLegacy.CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE)
                {
                    var detMode = modeData[modeIndex].GetDetailedMode();

                    // The refresh value is the scan rate divided by 100 with integer division,
                    // then cast to byte. For example, 6000 becomes 60 and 5994 becomes 59.
                    var stdMode = new DisplayDataLegacy.CUI_ESC_STANDARD_CUSTOM_MODE()
                    {
                        ucBppMask = detMode.ucBppMask,
                        usXRes = detMode.usHActive,
                        usYRes = detMode.usVActive,
                        ucRRValue = (byte)(detMode.usVScanRate / 100),
                        ucScanTypeMask = detMode.ucScanTypeMask,
                    };

                    // The entry is cleared before the standard mode is stored, so the new fields
                    // are not written on top of the detailed mode's data.
                    modeData[modeIndex].Clear();
                    modeData[modeIndex].SetStandardMode(stdMode);
                }
            }
        }


        /// <summary>
        /// Removes every custom mode on the display that has the given resolution. If none match,
        /// it returns BadMode without sending an escape.
        /// </summary>
        public DispModeError RemoveDriverCustomResolution(int displayID, ushort width, ushort height)
        {
            DispModeError ret;

            DisplayDataLegacy.CUI_ESC_CUSTOM_MODE[] foundModes = new DisplayDataLegacy.CUI_ESC_CUSTOM_MODE[1];
            int modeCount = FindCustomResolutions(displayID, width, height, ref foundModes);
            if (modeCount > 0)
            {
                DisplayDataLegacy.CUI_ESC_GET_CUSTOM_MODES_ARGS param = new DisplayDataLegacy.CUI_ESC_GET_CUSTOM_MODES_ARGS()
                {
                    ulDisplayID = displayID,
                    ulNumberOfCustomModes = (uint)modeCount
                };

                // The matched modes are all sent in standard form, even those that came back from
                // the driver as detailed.
                ConvertDetailModeToStandardMode(ref foundModes, modeCount);

                UInt32 sizeParam = (uint)Marshal.SizeOf(typeof(DisplayDataLegacy.CUI_ESC_GET_CUSTOM_MODES_ARGS));
                UInt32 sizeModeData = (uint)Marshal.SizeOf(typeof(DisplayDataLegacy.CUI_ESC_CUSTOM_MODE));
                // For example, 2 modes of M bytes each give 2M here. The buffer below is then P +
                // 2M bytes, where P is the parameter struct size, with mode i starting at offset P
                // + i*M.
                UInt32 sizeModeDataTotal = (uint)(Marshal.SizeOf(typeof(DisplayDataLegacy.CUI_ESC_CUSTOM_MODE)) * modeCount);

                byte[] paramByteArray = DriverInterface<DisplayDataLegacy.CUI_ESC_GET_CUSTOM_MODES_ARGS>.GetByteArray(param);
                byte[] modeByteArray = new byte[(int)sizeModeDataTotal];

                for (int i = 0; i < modeCount; i++)
                {
                    byte[] temp = DriverInterface<DisplayDataLegacy.CUI_ESC_CUSTOM_MODE>.GetByteArray(foundModes[i]);
                    long startIndex = i * sizeModeData;
                    System.Array.Copy(temp, 0, modeByteArray, startIndex, sizeModeData);
                }

                RAWDATA rawData = new RAWDATA()
                {
                    dwSize = sizeParam + sizeModeDataTotal
                };
                rawData.rawData = new byte[rawData.dwSize];

                // The parameter struct comes first and the modes follow it directly, one after
                // another with no padding, as ulNumberOfCustomModes tells the driver how many
                // follow.
                System.Array.Copy(paramByteArray, 0, rawData.rawData, 0, sizeParam);
                System.Array.Copy(modeByteArray, 0, rawData.rawData, sizeParam, sizeModeDataTotal);

                GetRawData(CUI_COM_FUNCTIONS.SB_ESC_REMOVE_CUSTOM_MODE, ref rawData);

                // Copies the first sizeParam bytes of the returned buffer back over
                // paramByteArray, so the struct parsed next holds the driver's eReturnValue rather
                // than the values sent.
                System.Array.Copy(rawData.rawData, paramByteArray, sizeParam);
                DisplayDataLegacy.CUI_ESC_GET_CUSTOM_MODES_ARGS output = DriverInterface<DisplayDataLegacy.CUI_ESC_GET_CUSTOM_MODES_ARGS>.GetStructure(paramByteArray);
                if (output.eReturnValue != 0)
                {
                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("RemoveCustomResolution. Error Code = " + output.eReturnValue.ToString(), LogLevel.Debug);
                    ret = GetDisplayError(output.eReturnValue);
                }
                else
                {
                    ret = DispModeError.Successful;
                }
            }
            else
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("RemoveCustomResolution. Mode not found.", LogLevel.Debug);
                ret = DispModeError.BadMode;
            }
            return ret;
            
        }

        /// <summary>
        /// Replaces the caller's array with a new one sized to the driver's count, so a count of 0
        /// yields an empty array. An entry of any other type keeps only its displayID, with
        /// modeType and both modes left at their defaults.
        /// </summary>
        public uint GetCustomModes(int displayID, ref EscapeCustomMode[] customModes)
        {
            DisplayDataLegacy.CUI_ESC_CUSTOM_MODE[] outCustomModes = new DisplayDataLegacy.CUI_ESC_CUSTOM_MODE[1];
            uint numCustomModes;
            numCustomModes = QueryCustomModesFromDriver(displayID, ref outCustomModes);

            customModes = new EscapeCustomMode[numCustomModes];
            for (int modeIndex = 0; modeIndex < numCustomModes; modeIndex++)
            {
                customModes[modeIndex].displayID = displayID;

                if (outCustomModes[modeIndex].eCustomModeType == DisplayDataLegacy.CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE)
                {
                    DisplayDataLegacy.CUI_ESC_STANDARD_CUSTOM_MODE stdCustomMode = outCustomModes[modeIndex].GetStandardMode();

                    customModes[modeIndex].modeType = CustomModeType.Gen9_BasicCustomMode;
                    customModes[modeIndex].gen9BasicMode = stdCustomMode.Get();
                }
                else if (outCustomModes[modeIndex].eCustomModeType == DisplayDataLegacy.CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE)
                {
                    DisplayDataLegacy.CUI_ESC_DETAILED_CUSTOM_MODE detCustomMode = outCustomModes[modeIndex].GetDetailedMode();

                    customModes[modeIndex].modeType = CustomModeType.Gen9_AdvanceCustomMode;
                    customModes[modeIndex].gen9AdvancedMode = detCustomMode.Get();
                }
            }

            return (numCustomModes);
        }

        /// <summary>
        /// Returns false and leaves d3DGlobalSettings unchanged when the HKCU value is missing. The
        /// value is cast to byte[], so a value of another registry type throws
        /// InvalidCastException. Only two fields are copied out of the stored structure.
        /// </summary>
        public bool GetD3DGlobalSettings(ref D3DGlobalSettings d3DGlobalSettings)
        {
            object value;
            value = RegistryService.ReadHKCU(@"3D", @"Global", writeable: true);

            if (value == null)
            {
                return false;
            }

            D3DGlobalSettingsGen9 d3DSettings;
            d3DSettings = DriverInterface<D3DGlobalSettingsGen9>.GetStructure((byte[])value);
            d3DGlobalSettings.ApplicationOptimalModeEnable = d3DSettings.ApplicationOptimalModeEnable;
            d3DGlobalSettings.ApplicationProfileExist = d3DSettings.ApplicationProfileExist;
            return true;
        }

        /// <summary>
        /// ApplicationOptimalModeEnable is always written as AIL_ENABLE whatever the caller passed;
        /// only ApplicationProfileExist comes from the argument.
        /// </summary>
        public bool SetD3DGlobalSettings(D3DGlobalSettings d3DGlobalSettings)
        {
            D3DGlobalSettingsGen9 d3DSettings;
            d3DSettings = new D3DGlobalSettingsGen9()
            {
                ApplicationOptimalModeEnable = D3D_AIL.AIL_ENABLE,
                ApplicationProfileExist = d3DGlobalSettings.ApplicationProfileExist,
            };
            byte[] d3DByteSetting = DriverInterface<D3DGlobalSettingsGen9>.GetByteArray(d3DSettings);
            // The same byte image is written to four places, Global and GlobalN under both HKCU
            // and HKLM. GetD3DGlobalSettings reads back only the HKCU Global copy.
            RegistryService.WriteHKCU(@"3D", @"Global", d3DByteSetting, RegistryValueKind.Binary, writeable: true);
            RegistryService.WriteHKLM(@"3D", @"Global", d3DByteSetting, RegistryValueKind.Binary, writeable: true);

            RegistryService.WriteHKCU(@"3D", @"GlobalN", d3DByteSetting, RegistryValueKind.Binary, writeable: true);
            RegistryService.WriteHKLM(@"3D", @"GlobalN", d3DByteSetting, RegistryValueKind.Binary, writeable: true);
            // The registry writes give no result to check here, so true is returned whenever they
            // do not throw.
            return true;
        }

        /// <summary>
        /// Does no work and reports success every time.
        /// </summary>
        public bool ProcessMismatch()
        {
            return true;
        }

        /// <summary>
        /// The version check only decides whether the Gen 9 message is logged. The status from
        /// GetEscapeVersion is returned unchanged either way, and m_escapeVersion keeps the
        /// reported versions.
        /// </summary>
        public NTStatus DetectHardware()
        {
            NTStatus ret = GetEscapeVersion(ref m_escapeVersion);

            if (m_escapeVersion.EscapeVersion == 2
                && m_escapeVersion.FileVersion == 1
                && (uint)ret == 0)
            {
                LoggingServices.Instance.WriteLine<EscapeCallLegacy>("DetectHardware: Found Legacy Driver Gen 9 hardware.", LogLevel.Info);
                // No additional ESCAPE is required to find Gen 9 - Return here
                
            }
            return ret;
        }

        /// <summary>
        /// Sends no escape. A null payload gives CommandFailed, and any other payload gives
        /// NotSupported without being changed.
        /// </summary>
        public NTStatus GetDisplaySharpness(ref DisplaySharpnessPayload payload)
        {
            NTStatus ret = NTStatus.NotSupported;
           
            try
            {
                if (payload == null)
                {
                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetDisplaySharpness: Sharpness data is Null", LogLevel.Error);
                    return NTStatus.CommandFailed;
                }
                return ret;
            }
            catch (Exception Ex)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetDisplaySharpness. Exception:" + Ex.Message + Ex.InnerException, LogLevel.Error);
            }
            return ret;
        }

        /// <summary>
        /// Mirrors GetDisplaySharpness: a null payload gives CommandFailed, any other payload gives
        /// NotSupported, and no escape is sent.
        /// </summary>
        public NTStatus SetDisplaySharpness(ref DisplaySharpnessPayload payload)
        {
            NTStatus ret = NTStatus.NotSupported;

            try
            {
                if (payload == null)
                {
                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("SetDisplaySharpness: Sharpness data is Null", LogLevel.Error);
                    return NTStatus.CommandFailed;
                }
                return ret;
            }
            catch (Exception Ex)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("SetDisplaySharpness. Exception:" + Ex.Message + Ex.InnerException, LogLevel.Error);
            }
            return ret;
        }
    }
}

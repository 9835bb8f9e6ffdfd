/*
 * Reads a display's EDID through a driver escape interface, decodes it into a GeneralInformation
 * object and returns that object as JSON. GetDisplayInformation fills shared static fields (Data,
 * Data2, the parsed block structures, EdidVersion and the SupportedModes list) and then calls the
 * private decoders. Those decoders read the fields rather than take arguments, so they only work
 * after it has stored the blocks. Base modes come from the first block's established, standard and
 * detailed timings, and CEA modes come from the extension block's video codes, detailed timings
 * and HDMI vendor block. Every candidate mode passes through AddSupportedMode, and errors are
 * logged rather than thrown, so callers get whatever was filled before a failure.
 */
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.EDID
{
    /// <summary>
    /// DisplayEDID
    /// </summary>
    public static class DisplayEDID
    {
        #region Members

        /// <summary>
        /// NUMESTABLISHEDRATES
        /// </summary>
        public const int NUMESTABLISHEDRATES = 3;

        /// <summary>
        /// NUMBITSINBYTE
        /// </summary>
        public const int NUMBITSINBYTE = 8;

        /// <summary>
        /// NUMSTDRATES
        /// </summary>
        public const int NUMSTDRATES = 8;

        /// <summary>
        /// MAX_EDID_MODES
        /// </summary>
        public const int MAX_EDID_MODES = 30;

        /// <summary>
        /// UNUSED_CODE
        /// </summary>
        public const int UNUSED_CODE = 0x01;

        /// <summary>
        /// MASKTODECODESREFRESHRATE
        /// </summary>
        public const int MASKTODECODESREFRESHRATE = 0x3f;

        /// <summary>
        /// REFRESHRATEOFFSET
        /// </summary>
        public const int REFRESHRATEOFFSET = 60;

        /// <summary>
        /// ASPECTRATIOOFFSET
        /// </summary>
        public const int ASPECTRATIOOFFSET = 6;

        /// <summary>
        /// PIXELOFFSET
        /// </summary>
        public const int PIXELOFFSET = 31;

        /// <summary>
        /// PIXELINCREMENTS
        /// </summary>
        public const int PIXELINCREMENTS = 8;

        /// <summary>
        /// ASPECT_RATIO3_4
        /// </summary>
        public const double ASPECT_RATIO3_4 = 0.75;

        /// <summary>
        /// ASPECT_RATIO4_5
        /// </summary>
        public const double ASPECT_RATIO4_5 = 0.8;       

        /// <summary>
        /// ASPECT_RATIO9_16
        /// </summary>
        public const double ASPECT_RATIO9_16 = 0.5625;

        /// <summary>
        /// ASPECT_RATIO10_16
        /// </summary>
        public const double ASPECT_RATIO10_16 = 0.625;

        /// <summary>
        /// NEXTRATEOFFSET
        /// </summary>
        public const int NEXTRATEOFFSET = 2;

        /// <summary>
        /// MODEMASK
        /// </summary>
        public const byte MODEMASK = 0x80;

        /// <summary>
        /// MonitorSerialHeader
        /// </summary>
        private static readonly byte[] MonitorSerialHeader = { 0x00, 0x00, 0x00, 0xff, 0x00 };

        /// <summary>
        /// generalInformation
        /// </summary>
        public static GeneralInformation generalInformation;

        /// <summary>
        /// VersionEdid
        /// </summary>
        public static int VersionEdid = 0;

        /// <summary>
        /// EdidVersion
        /// </summary>
        public static Version EdidVersion;

        /// <summary>
        /// oEDID_VERSION1_STRUCTURE_BLOCK1
        /// </summary>
        public static EDID_VERSION1_STRUCTURE oEDID_VERSION1_STRUCTURE_BLOCK1;

        /// <summary>
        /// oEDID_VERSION1_STRUCTURE_BLOCK2
        /// </summary>
        public static EDID_VERSION1_STRUCTURE oEDID_VERSION1_STRUCTURE_BLOCK2;

        /// <summary>
        /// oEDID_VERSION1_BLOCK2
        /// </summary>
        public static EDID_VERSION1_STRUCTURE_BLOCK2 oEDID_VERSION1_BLOCK2;

        /// <summary>
        /// SupportedModes
        /// </summary>
        private static List<SupportedMode> SupportedModes;

        /// <summary>
        /// Raw bytes of EDID block 0 from the last successful read. ReadByte, ReadBytes, ReadInt,
        /// ReadBit and GetEdidRawData all index into it, so it must hold at least 128 bytes before
        /// they run.
        /// </summary>
        public static byte[] Data { get; set; }
        /// <summary>
        /// Raw bytes of EDID block 1. It is set only when block 0 reports an extension and the
        /// second read succeeds, and GetEdidRawData prints it when the extension flag is nonzero.
        /// </summary>
        public static byte[] Data2 { get; set; }

        /// <summary>
        /// Header_Check
        /// </summary>
        public const int Header_Check = 0x2;

        /// <summary>
        /// MAX_EDID_VIDEO_MODES
        /// </summary>
        public const int MAX_EDID_VIDEO_MODES = 0x6b;

        /// <summary>
        /// Size of the CEA extension header (tag, revision, detailed-timing offset, flags). Data
        /// blocks begin at byte 4 and run up to the offset stored in byte 2.
        /// </summary>
        public const int CEA_EDID_HEADER_SIZE = 0x4;

        /// <summary>
        /// The low five bits of a data block header byte give its payload length, so 0x4A gives 10.
        /// The block spans length + 1 bytes when its header is included.
        /// </summary>
        public const byte CEA_DATABLOCK_LENGTH_MASK = 0x1F;
        /// <summary>
        /// The top three bits of the header byte hold the tag. For example, 0x4A &amp; 0xE0 = 0x40,
        /// the value GetCEAExtendedModes hands to the video code reader, and shifting right by five
        /// gives tag 2.
        /// </summary>
        public const byte CEA_DATABLOCK_TAG_MASK = 0xE0;
        /// <summary>
        /// Tag number 3 after the tag bits are shifted down by five, the value
        /// GetCEAExtendedModes4K2K checks for before reading a vendor identifier.
        /// </summary>
        public const byte CEA_VENDOR_DATABLOCK = 0x03;

        /// <summary>
        /// Identifier that marks the HDMI vendor block. GetCEAExtendedModes4K2K builds it from
        /// three bytes stored lowest first, so bytes 03 0C 00 give 0x000C03.
        /// </summary>
        public const int CEA_HDMI_IEEE_REG_ID = 0x000C03;
        #endregion

        #region Public Method
        /// <summary>
        /// GetDisplayInformation
        /// </summary>
        /// <param name="displayId"></param>
        /// <param name="adapterId"></param>
        /// <returns></returns>
        public static string GetDisplayInformation(int displayId, LUID adapterId, bool isNotIntelAdapter = true)
        {
            // Any exception below is logged, and the method still serializes generalInformation as
            // filled up to that point, so callers receive partial data rather than an error.
            try
            {
                // The mode list and the parsed block structures are static and shared with the
                // private decoders. They are recreated on every call so modes from a previous
                // display do not carry over into this result.
                SupportedModes = new List<SupportedMode>();
                generalInformation = new GeneralInformation();

                oEDID_VERSION1_STRUCTURE_BLOCK1 = new EDID_VERSION1_STRUCTURE();
                oEDID_VERSION1_STRUCTURE_BLOCK2 = new EDID_VERSION1_STRUCTURE();
                oEDID_VERSION1_BLOCK2 = new EDID_VERSION1_STRUCTURE_BLOCK2();

                generalInformation.DisplayId = displayId;
                // The adapter lookup decides whether the EDID path runs at all. It also supplies
                // the connector type, adapter id and monitor name used below.
                var displayAdapterInfo = DisplayManager.Instance.GetDisplayAdapter(displayId, adapterId);
                generalInformation.IntelAdapter = displayAdapterInfo.intelAdapter;

                // The non-short-circuit & evaluates both operands. The early return happens only
                // for a non-Intel adapter when isNotIntelAdapter is true, so passing false forces
                // non-Intel adapters through the escape path. The early JSON then carries only
                // DisplayId and IntelAdapter beyond defaults.
                if (!displayAdapterInfo.intelAdapter & isNotIntelAdapter)
                {
                    // No escape call is expected for none-intel adapters
                    return JsonConvert.SerializeObject(generalInformation);
                }

                // The adapter-reported connector type is a fallback; it is replaced by the escape
                // interface's answer when an interface is available.
                generalInformation.ConnectorType = displayAdapterInfo.monitorType;

                // One EDID block is 128 bytes. Block 0 is requested first because it holds the
                // extension count that decides whether block 1 is read.
                byte[] bufferFirst = new byte[128];
                var pEscapeInterface = new EscapeCall().GetEscapeInterface(displayId);
                // Without an escape interface nothing is read, and the JSON carries only the
                // adapter-level fields set above.
                if (null != pEscapeInterface)
                {
                    generalInformation.ConnectorType = pEscapeInterface.GetConnectorInfo(displayId);
                    // The buffer is passed by ref, so the interface may replace it; the
                    // assignments below use whatever array it leaves behind.
                    var status = pEscapeInterface.GetEDID(displayId, 0, ref bufferFirst);
                    if (status == NTStatus.Success)
                    {
                        Data = bufferFirst;
                        generalInformation.EDIDBlock1Byte = bufferFirst;
                        // GetStructure maps the raw bytes onto the block layout. The decoders read
                        // the established, standard and detailed rate arrays from this structure,
                        // while ReadByte and ReadBit read Data directly.
                        oEDID_VERSION1_STRUCTURE_BLOCK1 = DriverInterface<EDID_VERSION1_STRUCTURE>.GetStructure(bufferFirst);
                        // BitConverter reads the version and revision bytes as a little-endian
                        // 16-bit value, so version 1 revision 3 yields 0x0301 = 769.
                        VersionEdid = BitConverter.ToInt16(oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_EDIDVersion, 0);
                        var bufferSecond = new byte[128];
                        // A nonzero extension count is the only trigger for reading block 1. A
                        // zero count leaves Data2 and the block-2 structures as they were.
                        if (oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_ExtensionFlag != 0)
                        {
                            status = pEscapeInterface.GetEDID(displayId, 1, ref bufferSecond);
                            if (status == NTStatus.Success)
                            {
                                Data2 = bufferSecond;
                                generalInformation.EDIDBlock2 = true;
                                generalInformation.EDIDBlock2Byte = bufferSecond;
                                // The same bytes are mapped twice: once with the base-block
                                // layout, and once with the extension layout whose
                                // ucEDID_Extendedblock array the CEA decoders walk.
                                oEDID_VERSION1_STRUCTURE_BLOCK2 = DriverInterface<EDID_VERSION1_STRUCTURE>.GetStructure(bufferSecond);
                                oEDID_VERSION1_BLOCK2 = DriverInterface<EDID_VERSION1_STRUCTURE_BLOCK2>.GetStructure(bufferSecond);
                            }
                        }

                        // The hex dump is built from Data and Data2 before any mode decoding runs.
                        generalInformation.FullEDID = GetEdidRawData();
                        generalInformation.SerialNo = GetSerialNo(oEDID_VERSION1_STRUCTURE_BLOCK1);
                        // Bit 7 of byte 0x14 is the input type flag: set means digital, clear
                        // means analog.
                        generalInformation.DisplayType = ReadBit(0x14, 7) ? DisplayType.Digital : DisplayType.Analog;
                        generalInformation.DDC2Protocol = true;
                        // Byte 0x17 stores gamma as (gamma × 100) − 100, so a stored 120 gives
                        // (120 + 100) / 100.0 = 2.2.
                        generalInformation.Gamma = ((ReadByte(0x17)) + 100) / 100.0;
                        // Bytes 0x15 and 0x16 hold the image size in centimetres, and multiplying
                        // by 0.393701 converts to inches. For example, 53 cm gives 20.87 after
                        // rounding to two places.
                        generalInformation.HorizontalSize = Math.Round(ReadByte(0x15) * 0.393701, 2);
                        generalInformation.VerticalSize = Math.Round(ReadByte(0x16) * 0.393701, 2);
                        // Bits 7, 6 and 5 of byte 0x18 flag the three power-management states
                        // reported here.
                        generalInformation.DPMSStandby_Supported = ReadBit(0x18, 7);
                        generalInformation.DPMSSuspend_Supported = ReadBit(0x18, 6);
                        generalInformation.DPMSActiveOff_Supported = ReadBit(0x18, 5);
                        generalInformation.AdapterId = displayAdapterInfo.adapterID;
                        generalInformation.DisplayName = displayAdapterInfo.monitorName;

                        // Adaptive sync data is filled through a ref into this local structure.
                        // Min and max rates are copied only when support is reported, and the int
                        // casts drop any fractional part.
                        ConnectorFeatures connectorFeatures = new ConnectorFeatures();
                        //AdaptiveSync
                        DisplayConnector.GetAdaptiveSyncInfo(displayId, ref connectorFeatures.adaptiveSync);
                        generalInformation.AdaptiveSyncInfo = new AdaptiveSyncInfo();
                        generalInformation.AdaptiveSyncInfo.Supported = connectorFeatures.adaptiveSync.Supported;
                        if(generalInformation.AdaptiveSyncInfo.Supported)
                        {  
                            generalInformation.AdaptiveSyncInfo.MaxRefreshRate = (int)connectorFeatures.adaptiveSync.MaxRefreshRate;
                            generalInformation.AdaptiveSyncInfo.MinRefreshRate = (int)connectorFeatures.adaptiveSync.MinRefreshRate;
                        }

                        // EdidVersion must be set before the mode decoders run. GetBaseModes does
                        // nothing, and GetCEAExtendedModes skips its descriptor parsing, unless
                        // the major number is 1.
                        EdidVersion = new Version(ReadByte(0x12), ReadByte(0x13));

                        // Base modes are collected first, and CEA modes follow only when an
                        // extension exists. AddSupportedMode drops any CEA entry that repeats a
                        // base one.
                        GetBaseModes();
                        if (oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_ExtensionFlag != 0)
                        {
                            GetCEAExtendedModes();
                        }

                        generalInformation.SupportedModes = new List<SupportedMode>();
                        // Sorting by width, then height, then refresh rate gives an ascending
                        // order that does not depend on where each mode appeared in the EDID.
                        generalInformation.SupportedModes = SupportedModes.OrderBy(order => order.Width).ThenBy(order => order.Height).ThenBy(order => order.RefreshRate).ToList();

                        //HDCP
                        var pEscapeInterfaceSys = new EscapeCall().GetEscapeInterface(displayAdapterInfo.adapterID);
                        // Call DEP escape for system HDCP
                        string strHDCPInfo = pEscapeInterfaceSys.GetDisplayHDCPInfo((uint)displayId);
                        // The HDCP escape returns JSON. If it cannot be parsed, the exception is
                        // caught below and HDCPEnabled keeps its default.
                        HDCPData displayConfig = JsonConvert.DeserializeObject<HDCPData>(strHDCPInfo);
                        // HDCPEnabled is set only when the escape reports success.
                        if(displayConfig.Success)
                        {
                            generalInformation.HDCPEnabled = displayConfig.HDCPConstants;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message and inner exception are joined into one log entry. Execution then
                // falls through to serialize the partial result.
                LoggingServices.Instance.WriteLine("GetDisplayInformation. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return JsonConvert.SerializeObject(generalInformation);
        }

        /// <summary>
        /// GetEDID
        /// Returns EDID Raw Info
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="blockNum"></param>
        /// <param name="edid"></param>
        /// <returns></returns>
        public static NTStatus GetEDID(string displayUID, uint blockNum, ref byte[] edid)
        {
            // The status stays Unsuccessful when an exception is caught.
            NTStatus status = NTStatus.Unsuccessful;
            try
            {
                // -1 means the identifier is not a known display. The call then returns
                // Unsuccessful and leaves edid unchanged.
                int displayId = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                if (displayId != -1)
                {
                    // The escape interface is obtained per display. blockNum and the edid buffer
                    // pass straight through, so the caller's array may be replaced through the
                    // ref.
                    var pEscapeInterface = new EscapeCall().GetEscapeInterface(displayId);
                    status = pEscapeInterface.GetEDID(displayId, blockNum, ref edid);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine("GetEDID. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return status;
        }

        #endregion

        #region Private Method

        /// <summary>
        /// ReadByte
        /// </summary>
        /// <param name="bytesOffset"></param>
        /// <returns></returns>
        public static byte ReadByte(int bytesOffset)
        {
            // This throws if Data is unset or the offset lies outside it; the callers in this
            // class run it inside try blocks.
            return Data[bytesOffset];
        }
        #region private method1
        /// <summary>
        /// Extracts bitCounts bits starting bitsOffset bits into the byte at bytesOffset, treating
        /// the bytes as little-endian. For example, ReadInt(0x14, 7, 1) with Data[0x14] = 0xA5
        /// reads one byte, shifts right by 7 to get 1, and keeps one bit, returning 1.
        /// </summary>
        public static ulong ReadInt(int bytesOffset, int bitsOffset, int bitCounts)
        {
            if (bitsOffset >= NUMBITSINBYTE)
            {
                bytesOffset = bitsOffset / NUMBITSINBYTE;
                bitsOffset = bitsOffset % NUMBITSINBYTE;
            }

            // Only ceil(bitCounts / 8) bytes are copied, so 1 to 8 bits read one byte and 9 to 16
            // bits read two.
            byte[] data = ReadBytes(bytesOffset, (int)Math.Ceiling(bitCounts / (double)NUMBITSINBYTE));

            // resize it for Int64 in worse case if bytescount is 1
            Array.Resize(ref data, 8);

            // The eight padded bytes are combined lowest first into two 32-bit halves, which are
            // then joined into one 64-bit value.
            uint low = (uint)(data[0] | data[1] << 8 | data[2] << 0x10 | data[3] << 0x18);
            uint high = (uint)(data[4] | data[5] << 8 | data[6] << 0x10 | data[7] << 0x18);

            ulong value = (ulong)high << 0x20 | (ulong)low;

            // shifting
            if (bitsOffset > 0)
            {
                value >>= bitsOffset;
            }
            // Shifting left and then right by 64 − bitCounts clears every bit above the requested
            // width. For bitCounts 1 the shift is 63, which leaves only bit 0.
            bitCounts = (64 - bitCounts);

            value = (value << bitCounts) >> bitCounts;

            return value;
        }

        /// <summary>
        /// Copies a slice of Data. Array.Copy throws if the range runs past its end, and the try
        /// blocks of the callers here catch that.
        /// </summary>
        public static byte[] ReadBytes(int bytesOffset, int bytesCount)
        {
            byte[] data = new byte[bytesCount];
            Array.Copy(Data, bytesOffset, data, 0, bytesCount);
            return data;
        }

        public static bool ReadBit(int bytesOffset, int bitsOffset)
        {
            // Any nonzero result of the one-bit read counts as set.
            return ReadInt(bytesOffset, bitsOffset, 1) == 0 ? false : true;
        }

        /// <summary>
        /// GetSerialNo
        /// </summary>
        /// <param name="edidInfo"></param>
        /// <returns></returns>
        private static string GetSerialNo(EDID_VERSION1_STRUCTURE edidInfo)
        {
            // Searches three 18-byte descriptors, starting at 18, 36 and 54 in the detailed-rate
            // array, for the header 00 00 00 FF 00, the same bytes as MonitorSerialHeader. The
            // first match wins and its 13 text bytes become the serial string. If none match, the
            // result is an empty string.
            StringBuilder oSB = new StringBuilder();

            if (edidInfo.ucEDID_DetailedRates[18] == 0 && edidInfo.ucEDID_DetailedRates[19] == 0 && edidInfo.ucEDID_DetailedRates[20] == 0 && edidInfo.ucEDID_DetailedRates[21] == 255  && edidInfo.ucEDID_DetailedRates[22] == 0)
            {
                // Bytes 23 to 35 are the 13 payload bytes that follow the five-byte header.
                for (int i = 23; i < 36; i++)
                {
                    char oCh = Convert.ToChar(edidInfo.ucEDID_DetailedRates[i], CultureInfo.InvariantCulture);
                    // Line feeds and bytes of 128 or above are dropped. Every other byte is
                    // appended as a character, including any padding after the line feed.
                    if (oCh != '\n' && oCh < 128)
                    {
                        oSB.Append(oCh);
                    }
                }
            }            
            else if (edidInfo.ucEDID_DetailedRates[36] == 0 && edidInfo.ucEDID_DetailedRates[37] == 0 && edidInfo.ucEDID_DetailedRates[38] == 0 && edidInfo.ucEDID_DetailedRates[39] == 255 && edidInfo.ucEDID_DetailedRates[40] == 0)
            {
                // Same extraction for the descriptor at 36, with payload bytes 41 to 53.
                for (int i = 41; i < 54; i++)
                {
                    char oCh = Convert.ToChar(edidInfo.ucEDID_DetailedRates[i], CultureInfo.InvariantCulture);
                    if (oCh != '\n' && oCh < 128)
                    {
                        oSB.Append(oCh);
                    }
                }
            }
            else if(edidInfo.ucEDID_DetailedRates[54] == 0 && edidInfo.ucEDID_DetailedRates[55] == 0 && edidInfo.ucEDID_DetailedRates[56] == 0 && edidInfo.ucEDID_DetailedRates[57] == 255 && edidInfo.ucEDID_DetailedRates[58] == 0)
            {
                // Same extraction for the descriptor at 54, with payload bytes 59 to 71.
                for (int i = 59; i < 72; i++)
                {
                    char oCh = Convert.ToChar(edidInfo.ucEDID_DetailedRates[i], CultureInfo.InvariantCulture);
                    if (oCh != '\n' && oCh < 128)
                    {
                        oSB.Append(oCh);
                    }
                }
            }

            return oSB.ToString();
        }

        /// <summary>
        /// This is the filter every decoder uses. A mode is kept only if height, width and refresh
        /// rate are all nonzero, no stored entry has the same height, width, refresh rate and scan
        /// order, and its scan order is not the enum's default value. Duplicates are found by a
        /// linear scan, so the first occurrence wins.
        /// </summary>
        private static void AddSupportedMode(SupportedMode mode)
        {
            int iValidMode = (mode.Height != 0 && mode.Width != 0 && mode.RefreshRate != 0) ? 1 : 0;

            int iDuplicateMode = 0;
            iDuplicateMode = (SupportedModes.Exists(x => (x.Height == mode.Height && x.Width == mode.Width && x.RefreshRate == mode.RefreshRate && x.bInterlaced == mode.bInterlaced))) ? 1 : 0;


            if (iDuplicateMode == 0 && iValidMode != 0
                && mode.bInterlaced != default(SCAN_LINE_ORDER))
            {
                SupportedModes.Add(mode);
            }
        }
        /// <summary>
        /// GetBaseModes
        /// </summary>
        private static void GetBaseModes()
        {
            // Exceptions while walking the tables are logged and stop parsing; modes already added
            // stay in SupportedModes.
            try
            {
                int iModeIndex = 0, iBitIndex = 0, iEstablishedMode = 0;
                // Only major version 1 layouts are decoded. Any other version leaves the freshly
                // created list empty.
                if (EdidVersion.Major == 1)
                {
                    DisplayEDIDConstants.EDID_MODE objMode = new DisplayEDIDConstants.EDID_MODE();

                    // Each of the three established-timing bytes is scanned from bit 7 down, and
                    // bit j of byte i maps to table entry i × 8 + j. For example, byte 0 = 0x20
                    // gives j = 2 and selects EDID_MODES[2].
                    for (int i = 0; i < NUMESTABLISHEDRATES; i++)
                    {
                        iEstablishedMode = 0x80;
                        iModeIndex = i * NUMBITSINBYTE;

                        for (int j = 0; j < NUMBITSINBYTE; j++)
                        {
                            if ((oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_EstablishedRates[i] & iEstablishedMode) != 0)
                            {
                                if ((j + iModeIndex) < MAX_EDID_MODES)
                                {
                                    objMode = DisplayEDIDConstants.EDID_MODES[j + iModeIndex];
                                }

                                // Each set bit becomes a SupportedMode that copies the table
                                // entry's size, rate and interlace flag.
                                SupportedMode edidMode = new SupportedMode() { Height = objMode.Height, Width = objMode.Width, RefreshRate = objMode.RefreshRate };
                                edidMode.bInterlaced = objMode.InterlacedFlag == 1 ? SCAN_LINE_ORDER.INTERLACED : SCAN_LINE_ORDER.PROGRESSIVE;
                                AddSupportedMode(edidMode);
                                iBitIndex++;
                            }
                            iEstablishedMode = iEstablishedMode >> 1;
                            // For the third byte the inner loop ends after its first pass, so only
                            // bit 7 of that byte (table index 16) is considered.
                            if (i == 2)
                            {
                                j = 8;
                            }
                        }
                    }

                    iBitIndex = 0;
                    int iTempIndex = 0;
                    // One loop serves two tables. Iteration i reads a standard timing (two bytes
                    // at iBitIndex) and the detailed descriptor at i × 18.
                    for (int i = 0; i < NUMSTDRATES; i++)
                    {
                        // A first byte equal to UNUSED_CODE marks an empty standard-timing slot.
                        if (oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_StandardRates[iBitIndex] != UNUSED_CODE)
                        {
                            // In the second byte, the low six bits plus 60 give the refresh rate
                            // and the top two bits pick the aspect ratio. For example, 0xC0 gives
                            // 0 + 60 = 60 Hz with aspect code 3.
                            objMode.RefreshRate = (short)((oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_StandardRates[iBitIndex + 1] & MASKTODECODESREFRESHRATE) + REFRESHRATEOFFSET);
                            int iAspectRatio = oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_StandardRates[iBitIndex + 1] >> ASPECTRATIOOFFSET;
                            // Width is (first byte + 31) × 8, so 0xD1 = 209 gives 240 × 8 = 1920.
                            objMode.Width = (short)((oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_StandardRates[iBitIndex] + PIXELOFFSET) * PIXELINCREMENTS);
                            // Height is width times the ratio chosen by the two aspect bits, so
                            // 1920 with aspect 3 gives 1920 × 0.5625 = 1080. Aspect 0 means 16:10
                            // (1920 gives 1200) when the revision byte is 3 or more; before that,
                            // it gives height equal to width.
                            switch (iAspectRatio)
                            {
                                case 0:
                                    objMode.Height = oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_EDIDVersion[1] >= 3 ? (short)(objMode.Width * ASPECT_RATIO10_16) : objMode.Width;
                                    break;
                                case 1:
                                    objMode.Height = (short)(objMode.Width * ASPECT_RATIO3_4);
                                    break;
                                case 2:
                                    objMode.Height = (short)(objMode.Width * ASPECT_RATIO4_5);
                                    break;
                                case 3:
                                    objMode.Height = (short)(objMode.Width * ASPECT_RATIO9_16);
                                    break;
                            }

                            if (objMode.Width != 0 && objMode.Height != 0 && objMode.RefreshRate != 0)
                            {
                                SupportedMode edidMode = new SupportedMode() { Height = objMode.Height, Width = objMode.Width, RefreshRate = objMode.RefreshRate };
                                edidMode.bInterlaced = objMode.InterlacedFlag == 1 ? SCAN_LINE_ORDER.INTERLACED : SCAN_LINE_ORDER.PROGRESSIVE;
                                AddSupportedMode(edidMode);
                            }

                            iBitIndex += NEXTRATEOFFSET;
                        }

                        // The detailed descriptor at i × 18 is read only while that offset lies
                        // inside the detailed-rate array, so later iterations add no detailed
                        // mode.
                        if ((oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_DetailedRates.Length / sizeof(byte)) > (i * 18))
                        {
                            // A descriptor whose first two bytes (the pixel clock) are both zero
                            // is not a timing. It is skipped here; the serial text GetSerialNo
                            // reads sits in such descriptors.
                            if (oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_DetailedRates[i * 18] != 0 || oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_DetailedRates[(i * 18) + 1] != 0)
                            {
                                DisplayEDIDConstants.EDID_MODE ModeInfo = new DisplayEDIDConstants.EDID_MODE();

                                byte[] arrDetailedMode = new byte[18];
                                int j = 0;
                                for (; j < 18; j++)
                                {
                                    arrDetailedMode[j] = oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_DetailedRates[(i * 18) + j];
                                }
                                iTempIndex = j;
                                byte[] arrPixelClock = { oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_DetailedRates[i], oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_DetailedRates[i + 1] };
                                // The 18 bytes are mapped onto DTDMODE_STRUCTURE and decoded by
                                // GetModeFromDTDMode.
                                DTDMODE_STRUCTURE structDetailedMode = DriverInterface<DTDMODE_STRUCTURE>.GetStructure(arrDetailedMode);

                                ModeInfo = GetModeFromDTDMode(structDetailedMode);

                                // A descriptor that has a size but no computable refresh rate is
                                // given 60 Hz, so AddSupportedMode does not drop it.
                                if (ModeInfo.Height != 0 && ModeInfo.Width != 0 && ModeInfo.RefreshRate <= 0)
                                {
                                    ModeInfo.RefreshRate = REFRESHRATEOFFSET;
                                }

                                SupportedMode edidMode = new SupportedMode() { Height = ModeInfo.Height, Width = ModeInfo.Width, RefreshRate = ModeInfo.RefreshRate };
                                edidMode.bInterlaced = ModeInfo.InterlacedFlag == 1 ? SCAN_LINE_ORDER.INTERLACED : SCAN_LINE_ORDER.PROGRESSIVE;
                                AddSupportedMode(edidMode);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine("GetBaseModes. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
        }

        /// <summary>
        /// GetCEAExtendedModes
        /// </summary>
        private static void GetCEAExtendedModes()
        {
            // Exceptions are logged, and modes added before the failure stay in the list.
            try
            {
                int iCurrModeIndex = 0;
                // Byte 0 of the extension must equal Header_Check (2) for the block to be parsed
                // as CEA. The HDMI vendor scan at the end runs even when this check fails.
                if (EdidVersion.Major == 1 && oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[0] == Header_Check)
                {
                    // Byte 2 is the offset where detailed timings start, which also ends the data
                    // block collection. For example, 0x1A means the data blocks occupy bytes 4 to
                    // 25.
                    iCurrModeIndex =  oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[2];

                    // Data blocks are parsed only when the revision in byte 1 is 3 or later.
                    if (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[1] >= 3)
                    {
                        int iNumShortAudioDesc = 0;
                        // The for increment adds one for the header byte and the body adds the
                        // payload length, so each pass jumps to the next block header. For
                        // example, header 0x4A at byte 4 moves BlockIndex to 15.
                        for (int BlockIndex = CEA_EDID_HEADER_SIZE; BlockIndex < iCurrModeIndex; BlockIndex++)
                        {
                            // A masked tag of 0x40 marks the block whose payload bytes go to
                            // GetModeFromShortVideoDescriptor as video codes. Every other block is
                            // skipped by its length.
                            if ((int)(oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[BlockIndex] & CEA_DATABLOCK_TAG_MASK) == 0x40)
                            {
                                iNumShortAudioDesc = (int)(oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[BlockIndex] & CEA_DATABLOCK_LENGTH_MASK);
                                GetModeFromShortVideoDescriptor(BlockIndex, iNumShortAudioDesc);
                                BlockIndex += iNumShortAudioDesc;
                            }
                            else
                            {
                                BlockIndex += (int)(oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[BlockIndex] & CEA_DATABLOCK_LENGTH_MASK);
                            }
                        }
                    }

                    // Detailed timings are read 18 bytes at a time from the byte 2 offset while
                    // the start stays below 109, so the last slot read ends at byte 125 at most.
                    // Zero-filled slots decode to zero width and height, and AddSupportedMode
                    // rejects them.
                    while (iCurrModeIndex < 109)
                    {
                        DisplayEDIDConstants.EDID_MODE ModeInfo = new DisplayEDIDConstants.EDID_MODE();

                        byte[] arrDetailedMode = new byte[18];
                        int iTemp = 0;
                        for (; iTemp < 18; iTemp++)
                        {
                            arrDetailedMode[iTemp] = oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[iCurrModeIndex + iTemp];
                        }

                        DTDMODE_STRUCTURE structDetailedMode = DriverInterface<DTDMODE_STRUCTURE>.GetStructure(arrDetailedMode);

                        // Each slot is decoded the same way as a detailed descriptor in the base
                        // block.
                        ModeInfo = GetModeFromDTDMode(structDetailedMode);

                        // Unlike in GetBaseModes, only an exact zero triggers the 60 Hz default
                        // here.
                        if (ModeInfo.Height != 0 && ModeInfo.Width != 0 && ModeInfo.RefreshRate == 0)
                        {
                            ModeInfo.RefreshRate = REFRESHRATEOFFSET;
                        }

                        SupportedMode edidMode = new SupportedMode()
                        {
                            Height = ModeInfo.Height,
                            Width = ModeInfo.Width,
                            RefreshRate = ModeInfo.RefreshRate,
                            bInterlaced = ModeInfo.InterlacedFlag == 1 ? SCAN_LINE_ORDER.INTERLACED : SCAN_LINE_ORDER.PROGRESSIVE
                        };
                        AddSupportedMode(edidMode);

                        iCurrModeIndex = iCurrModeIndex + 18;
                    }
                }
                // The HDMI vendor block scan runs after the detailed timings, regardless of the
                // version and header checks above.
                GetCEAExtendedModes4K2K();
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine("GetCEAExtendedModes. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
        }

        /// <summary>
        /// GetModeFromDTDMode
        /// </summary>
        /// <param name="dtdMode"></param>
        /// <returns></returns>
        private static DisplayEDIDConstants.EDID_MODE GetModeFromDTDMode(DTDMODE_STRUCTURE dtdMode)
        {
            // Active and blanking sizes are 12-bit values made from a low byte plus a nibble of a
            // shared high byte. Totals are active plus blanking, and refresh = pixel clock × 10
            // 000 / (total width × total height).
            DisplayEDIDConstants.EDID_MODE retMode = new DisplayEDIDConstants.EDID_MODE();

            try
            {
                // The high nibble of the shared byte supplies bits 8 to 11 of the active size, and
                // the low nibble supplies those of the blanking size. For example, high byte 0x71
                // with low bytes 0x80 and 0x18 gives active 0x780 = 1920 and blanking 0x118 = 280.
                int iActivesHorizontal = ((dtdMode.ucHAHBL_high >> 4) * 256) + dtdMode.ucHA_low;
                int iActivesVertical = ((dtdMode.ucVAVBL_high >> 4) * 256) + dtdMode.ucVA_low;
                int iTotalHorizontal = (dtdMode.ucHAHBL_high & 0xF) * 256 + dtdMode.ucHBL_low + iActivesHorizontal;
                int iTotalVertical = (dtdMode.ucVAVBL_high & 0xF) * 256 + dtdMode.ucVBL_low + iActivesVertical;
                // The pixel clock is stored in 10 kHz units. Clock 14850 with totals 2200 × 1125
                // gives 148 500 000 / 2 475 000 = 60.0. A zero total divides by zero in double
                // arithmetic and gives an infinite or NaN value, which the check below keeps out
                // of RefreshRate.
                double fRefresh = (double)(dtdMode.wPixelClock * 10000) / (double)(iTotalHorizontal * iTotalVertical);

                retMode.Width = (short)iActivesHorizontal;
                retMode.Height = (short)iActivesVertical;
                // Bit 7 of the flags byte marks an interlaced timing. Its active height is per
                // field, so it is doubled: 540 becomes 1080.
                retMode.InterlacedFlag = ((dtdMode.ucFlags & 0x80) >> 7);
                if(retMode.InterlacedFlag == 1)
                {
                    retMode.Height = (short)(retMode.Height * 2);
                }

                const double EPSILON = 1e-9;
                // RefreshRate stays 0 when either total is zero or the computed rate is
                // effectively zero. The callers then substitute 60 Hz if a size was decoded.
                if (iTotalHorizontal != 0 && iTotalVertical != 0 && (Math.Abs(fRefresh - 0) >= EPSILON))
                {
                    // Rounds up only above .5: 59.94 becomes 60 and 23.976 becomes 24, while
                    // exactly 50.5 truncates to 50.
                    if (fRefresh - (short)(fRefresh) > 0.5)
                    {
                        fRefresh = (short)(fRefresh) + 1;
                    }
                    retMode.RefreshRate = (short)fRefresh;
                }               
            }
            catch (Exception ex)
            {
                // On failure the partly filled mode is still returned, and AddSupportedMode
                // rejects it if any field is zero.
                LoggingServices.Instance.WriteLine("GetModeFromDTDMode. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return retMode;
        }

        /// <summary>
        /// GetModeFromShortVideoDescriptor
        /// </summary>
        /// <param name="index"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private static DisplayEDIDConstants.EDID_MODE GetModeFromShortVideoDescriptor(int index, int length)
        {
            // Each payload byte after the header at index is a video code. Modes are added to
            // SupportedModes as a side effect, and the returned value is a fresh default mode.
            DisplayEDIDConstants.EDID_MODE CEAMode = new DisplayEDIDConstants.EDID_MODE();

            List<DisplayEDIDConstants.EDID_MODE> prModes = null;
            try
            {
                while (length-- > 0)
                {
                    // index starts on the header byte, so it is advanced before each read, and
                    // length bytes from index + 1 onward are consumed.
                    index += 1;
                    short value = oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[index];
                    value &= 0x7f;  // Just clear the MSB for VIC Id extraction
                    // Codes 1 to MAX_EDID_VIDEO_MODES (107) are looked up at table position code −
                    // 1; code 0 and larger codes are ignored. For example, 0x90 masks to 16 and
                    // uses entry 15.
                    if ((value > 0) && (value <= MAX_EDID_VIDEO_MODES))
                    {
                        prModes = GetPRMaskModes(value - 1);

                        foreach (var mode in prModes)
                        {
                            SupportedMode edidMode = new SupportedMode() { Height = mode.Height, Width = mode.Width, RefreshRate = mode.RefreshRate };
                            edidMode.bInterlaced = mode.InterlacedFlag == 1 ? SCAN_LINE_ORDER.INTERLACED : SCAN_LINE_ORDER.PROGRESSIVE;
                            AddSupportedMode(edidMode);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine("GetModeFromShortVideoDescriptor. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return CEAMode;
        }        

        /// <summary>
        /// GetCEAExtendedModes4K2K
        /// </summary>
        private static void GetCEAExtendedModes4K2K()
        {
            // Walks the CEA data block collection looking for the HDMI vendor block. It reads that
            // block's list of extended video codes and adds each code found in the 4K table.
            try
            {
                int iCounter;
                int iBlockLen = 0;
                int iOUI = 0;
                int vsdbLen = 0;
                byte vsdboffset;
                EDID_VERSION1_STRUCTURE_BLOCK2 oEDID_V1_Block2;
                oEDID_V1_Block2 = new EDID_VERSION1_STRUCTURE_BLOCK2();

                oEDID_V1_Block2 = oEDID_VERSION1_BLOCK2;
                // Byte 2 bounds the data blocks; a value of 4 or less means there are none, so
                // nothing is read.
                int iMaxIndex = oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[2];
                if (iMaxIndex <= CEA_EDID_HEADER_SIZE)
                {
                    return;
                }

                // iCounter tracks the bytes left in the collection and falls by length + 1 per
                // block, while index moves to the next header by the same amount.
                iCounter = iMaxIndex - CEA_EDID_HEADER_SIZE;
                for (int index = CEA_EDID_HEADER_SIZE; iCounter > 0;)
                {
                    iBlockLen = (int)(oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[index] & CEA_DATABLOCK_LENGTH_MASK);
                    // Tag 3 marks a vendor block. index is moved to the first payload byte so the
                    // three-byte identifier can be read lowest byte first.
                    if ((int)(oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[index] & CEA_DATABLOCK_TAG_MASK) >> 5 == 0x03)
                    {
                        index += 1;
                        iOUI = (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[index + 2]) << 16;
                        iOUI |= (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[index + 1]) << 8;
                        iOUI |= (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[index]);
                        /* HDMI OUI */
                        if (iOUI == CEA_HDMI_IEEE_REG_ID)
                        {
                            // The byte at index + 7 exists only when the payload length exceeds 7.
                            // Its bit 5 signals that the extended video fields are present.
                            bool hdmiLatencyFlag = (iBlockLen > 7);
                            if (hdmiLatencyFlag && (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[index + 7] & 0x20) == 0x20)
                            {
                                // Bit 7 adds two bytes before the length byte, and bit 6 adds two
                                // more only when bit 7 is set, so the length byte sits at index +
                                // 9, + 11 or + 13. The top three bits of that byte give the code
                                // count, and the codes start right after it at index + vsdboffset.
                                if ((oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[index + 7] & 0x80) == 0x80)
                                {
                                    if ((oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[index + 7] & 0x40) == 0x40)
                                    {
                                        vsdbLen = (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[index + 13] & 0xE0) >> 5;
                                        vsdboffset = (byte)14;
                                    }
                                    else
                                    {
                                        vsdbLen = (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[index + 11] & 0xE0) >> 5;
                                        vsdboffset = (byte)12;
                                    }
                                }
                                else
                                {
                                    vsdbLen = (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[index + 9] & 0xE0) >> 5;
                                    vsdboffset = (byte)10;
                                }
                                // Each byte after the length byte is one code, looked up through
                                // Get_4Kx2KModes.
                                for (int i = 0; i < vsdbLen; i++)
                                {
                                    DisplayEDIDConstants.EDIDVIDEOMODE Mode = Get_4Kx2KModes((oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[index + vsdboffset + i]));

                                    if (Mode.TimingInfo.Width > 0)
                                    {
                                        DisplayEDIDConstants.EDID_MODE Data = new DisplayEDIDConstants.EDID_MODE();
                                        Data.Width = Mode.TimingInfo.Width;
                                        Data.Height = Mode.TimingInfo.Height;
                                        Data.RefreshRate = Mode.TimingInfo.RefreshRate;
                                        Data.InterlacedFlag = Mode.TimingInfo.InterlacedFlag;

                                        SupportedMode edidMode = new SupportedMode() { Height = Data.Height, Width = Data.Width, RefreshRate = Data.RefreshRate };
                                        edidMode.bInterlaced = Mode.TimingInfo.InterlacedFlag == 1 ? SCAN_LINE_ORDER.INTERLACED : SCAN_LINE_ORDER.PROGRESSIVE;
                                        AddSupportedMode(edidMode);
                                    }
                                }
                            }
                        }
                        // index is stepped back to the block header so the shared advance below
                        // lands on the next header.
                        index -= 1;
                    }
                    iCounter = iCounter - (iBlockLen + 1);
                    index = index + (iBlockLen + 1);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine("GetCEAExtendedModes4K2K. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
        }

        /// <summary>
        /// Get_4Kx2KModes
        /// </summary>
        /// <param name="ulVICIndex"></param>
        /// <returns></returns>
        private static DisplayEDIDConstants.EDIDVIDEOMODE Get_4Kx2KModes(long ulVICIndex)
        {
            // Searches linearly through the first four entries of EDIDV1VideoModes4K for a
            // matching indexTable. With no match, Out keeps its default TimingInfo.
            DisplayEDIDConstants.EDIDVIDEOMODE Out = new DisplayEDIDConstants.EDIDVIDEOMODE();

            try
            {
                for (int i = 0; i < 4; i++)
                {
                    if (DisplayEDIDConstants.EDIDV1VideoModes4K[i].indexTable == ulVICIndex)
                    {
                        Out.TimingInfo = DisplayEDIDConstants.EDIDV1VideoModes4K[i].TimingInfo;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine("Get_4Kx2KModes. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return Out;
        }

        /// <summary>
        /// GetPRMaskModes
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        private static List<DisplayEDIDConstants.EDID_MODE> GetPRMaskModes(int mode)
        {
            // Expands a video table entry by its prMask. Masks 1, 10 and any unlisted value give
            // the mode as stored, 2 gives only the half-width mode, 12 gives full and half width,
            // and 8 gives full, half and quarter width. Height, refresh rate and interlace flag
            // are copied unchanged, so a 2880-wide entry with mask 8 yields 2880, 1440 and 720.
            List<DisplayEDIDConstants.EDID_MODE> lstMode = new List<DisplayEDIDConstants.EDID_MODE>();

            try
            {
                DisplayEDIDConstants.EDID_MODE displayMode;
                // An index outside EDIDVIDEOMODES throws here before anything is added, so the
                // exception is logged and an empty list is returned.
                uint prMask = DisplayEDIDConstants.EDIDVIDEOMODES[mode].prMask;
                switch (prMask)
                {
                    case 1:
                        displayMode = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width,
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        lstMode.Add(displayMode);
                        break;

                    case 12:
                        displayMode = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width,
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        lstMode.Add(displayMode);

                        displayMode = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = (short)(DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width / 2),
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        lstMode.Add(displayMode);
                        break;

                    case 8:
                        displayMode = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width,
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        lstMode.Add(displayMode);

                        displayMode = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = (short)(DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width / 2),
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        lstMode.Add(displayMode);

                        displayMode = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = (short)(DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width / 4),
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        lstMode.Add(displayMode);
                        break;

                    case 10:
                        displayMode = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width,
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        lstMode.Add(displayMode);
                        break;

                    case 2:
                        displayMode = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = (short)(DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width / 2),
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        lstMode.Add(displayMode);
                        break;

                    default:
                        displayMode = new DisplayEDIDConstants.EDID_MODE
                        {
                            Height = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.Width,
                            RefreshRate = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = DisplayEDIDConstants.EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        lstMode.Add(displayMode);
                        break;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine("GetPRMaskModes. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return lstMode;
        }

        /// <summary>
        /// GetEdidRawData
        /// </summary>
        /// <returns></returns>
        private static string GetEdidRawData()
        {
            // Formats block 0 as eight lines of sixteen two-digit uppercase hex bytes, each
            // followed by a space. iTemp takes 0, 16, …, 112, so bytes 0 to 127 are covered.
            StringBuilder edidRawData = new StringBuilder();
            try
            {
                uint iTemp = 0;
                for (iTemp = 0; iTemp < 126; iTemp += 16)
                {
                    // Each byte is formatted with the en-US culture, so the hex text does not
                    // depend on the machine's culture settings.
                    edidRawData.Append(Data[iTemp].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data[iTemp + 1].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data[iTemp + 2].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data[iTemp + 3].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data[iTemp + 4].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data[iTemp + 5].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data[iTemp + 6].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data[iTemp + 7].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data[iTemp + 8].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data[iTemp + 9].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data[iTemp + 10].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data[iTemp + 11].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data[iTemp + 12].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data[iTemp + 13].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data[iTemp + 14].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data[iTemp + 15].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " ");
                    edidRawData.AppendLine();
                }

                // When extensions are flagged, a blank line separates block 0 from the extension
                // dump.
                if (oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_ExtensionFlag != 0)
                {
                    edidRawData.AppendLine();
                    for (int j = 1; j <= oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_ExtensionFlag; j++)
                    {
                        for (iTemp = 0; iTemp < 126; iTemp += 16)
                        {
                            edidRawData.Append(Data2[iTemp].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data2[iTemp + 1].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data2[iTemp + 2].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data2[iTemp + 3].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data2[iTemp + 4].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data2[iTemp + 5].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data2[iTemp + 6].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data2[iTemp + 7].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data2[iTemp + 8].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data2[iTemp + 9].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data2[iTemp + 10].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data2[iTemp + 11].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data2[iTemp + 12].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data2[iTemp + 13].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data2[iTemp + 14].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " " + Data2[iTemp + 15].ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " ");
                            edidRawData.AppendLine();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the dump, and the lines built so far are returned.
                LoggingServices.Instance.WriteLine("GetEdidRawData. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }

            return edidRawData.ToString();
        }

        #endregion

        #endregion
    }
}

/*
 * Reads a display's EDID through the driver escape interface and turns it into a JSON description:
 * input type, size, gamma, power states, serial text, adaptive sync and HDCP data, and a sorted
 * mode list. GetDisplayInformation resets the static fields, fetches block 0 and, when its
 * extension flag is set, block 1, maps them onto structures, then runs GetBaseModes and
 * GetCEAExtendedModes. Both decoders pass every timing through AddSupportedMode into the shared
 * SupportedModes list. The Read helpers and the hex dump index the static Data buffer, so block 0
 * must be loaded first. Decoder failures are caught and logged, which leaves a partly filled
 * result.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using static PellaRel.ZALSAREL.CoreLibrary.Display.Model.DisplayEDIDConstants;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.EDID
{
    public static class DisplayEDID
    {
        /// <summary>
        /// Established timings span three bytes, and GetBaseModes walks each one bit by bit, most
        /// significant bit first.
        /// </summary>
        public const int NUMESTABLISHEDRATES = 3;
        /// <summary>
        /// Also the stride that turns an established-timing byte index into the first EDID_MODES
        /// index for that byte, so byte 1 starts at index 8.
        /// </summary>
        public const int NUMBITSINBYTE = 8;
        /// <summary>
        /// Eight two-byte standard-timing slots; the same loop counter also picks the
        /// detailed-descriptor slot in GetBaseModes.
        /// </summary>
        public const int NUMSTDRATES = 8;
        /// <summary>
        /// Upper bound on indices into EDID_MODES; an established-timing bit whose index reaches it
        /// is not looked up.
        /// </summary>
        public const int MAX_EDID_MODES = 30;
        /// <summary>
        /// Used two ways: as the byte value that marks a standard-timing slot as unused, and as the
        /// offset 1 to a slot's second byte or a descriptor's second byte.
        /// </summary>
        public const int UNUSED_CODE = 1;
        /// <summary>
        /// Keeps the low six bits of a standard timing's second byte, which hold the refresh rate
        /// minus REFRESHRATEOFFSET.
        /// </summary>
        public const int MASKTODECODESREFRESHRATE = 63;
        /// <summary>
        /// Added to the six-bit refresh field, so a field of 0 means 60 Hz; also the fallback
        /// refresh given to detailed timings whose computed rate is zero.
        /// </summary>
        public const int REFRESHRATEOFFSET = 60;
        public const int ASPECTRATIOOFFSET = 6;
        /// <summary>
        /// Added to a standard timing's first byte before scaling by PIXELINCREMENTS; as 0x1F it
        /// also serves as the data block length mask in GetCEAExtendedModes.
        /// </summary>
        public const int PIXELOFFSET = 31;
        public const int PIXELINCREMENTS = 8;
        /// <summary>
        /// Height-to-width ratios that multiply a standard timing's width; the product is cast to
        /// short, which truncates, so 1280 * .75 gives 960.
        /// </summary>
        public const double ASPECT_RATIO3_4 = .75;
        public const double ASPECT_RATIO4_5 = .80;
        public const double ASPECT_RATIO9_16 = .5625;
        public const double ASPECT_RATIO10_16 = .625;
        public const int NEXTRATEOFFSET = 2;
        /// <summary>
        /// Bit 7. MODEMASK / 2 and MODEMASK / 4 select bits 6 and 5 of the HDMI flag byte, and in a
        /// detailed timing's flags this bit marks interlace.
        /// </summary>
        public const byte MODEMASK = 128;
        /// <summary>
        /// Value that the first byte of block 1 must have before its data blocks and descriptors
        /// are decoded.
        /// </summary>
        public const int Header_Check = 2;
        /// <summary>
        /// Highest short video descriptor code accepted; plus 2, it also bounds the start offset of
        /// detailed descriptors read from block 1.
        /// </summary>
        public const int MAX_EDID_VIDEO_MODES = 107;
        /// <summary>
        /// Bytes before the first data block in block 1, where both CEA scans begin.
        /// </summary>
        public const int CEA_EDID_HEADER_SIZE = 4;
        public const byte CEA_DATABLOCK_LENGTH_MASK = 0x1F;
        /// <summary>
        /// The top three bits of a data block header hold its tag: shifted right by 5 they give 3
        /// for a vendor block, and unshifted, 0x40 is tag 2.
        /// </summary>
        public const byte CEA_DATABLOCK_TAG_MASK = 0xE0;
        public const byte CEA_VENDOR_DATABLOCK = 0x03;
        public const int CEA_HDMI_IEEE_REG_ID = 0xC03;

        /// <summary>
        /// Result object that GetDisplayInformation fills and serializes; it is replaced at the
        /// start of every call.
        /// </summary>
        public static GeneralInformation generalInformation;
        /// <summary>
        /// The two version bytes read as one little-endian short, so bytes 01 04 give 0x0401, which
        /// is 1025.
        /// </summary>
        public static int VersionEdid;
        /// <summary>
        /// Major and minor come from bytes 18 and 19 of block 0; both decoders do nothing unless
        /// Major is 1.
        /// </summary>
        public static Version EdidVersion;
        /// <summary>
        /// Raw block 0, indexed by every Read helper and by the first half of the hex dump. Unlike
        /// the structures below, it is not cleared when GetDisplayInformation starts, so it keeps
        /// the previous display's bytes until a read succeeds.
        /// </summary>
        public static byte[] Data { get; set; }
        /// <summary>
        /// Raw block 1. It is set only when the extension flag is nonzero and the second read
        /// succeeds; otherwise it keeps whatever an earlier call stored.
        /// </summary>
        public static byte[] Data2 { get; set; }
        private static readonly byte[] MonitorSerialHeader = new byte[5] { 0, 0, 0, 255, 0 };

        /// <summary>
        /// Block 0 mapped onto the version 1 layout; the version, extension flag, timing bytes and
        /// descriptors are all read from here.
        /// </summary>
        public static EDID_VERSION1_STRUCTURE oEDID_VERSION1_STRUCTURE_BLOCK1;
        public static EDID_VERSION1_STRUCTURE oEDID_VERSION1_STRUCTURE_BLOCK2;
        /// <summary>
        /// Block 1 mapped onto the extension layout; all CEA decoding reads its
        /// ucEDID_Extendedblock array.
        /// </summary>
        public static EDID_VERSION1_STRUCTURE_BLOCK2 oEDID_VERSION1_BLOCK2;
        /// <summary>
        /// Accumulator shared by all mode decoders. AddSupportedMode is the only method here that
        /// adds to it, and GetDisplayInformation copies it out sorted.
        /// </summary>
        private static List<SupportedMode> SupportedModes;

        /// <summary>
        /// Returns JSON in every case: early for an unflagged adapter, with only the fields set so
        /// far when an escape read fails, and the same after a logged exception. Callers must treat
        /// missing fields as unknown.
        /// </summary>
        public static string GetDisplayInformation(int displayId, PellaRel.ZALSAREL.CoreLibrary.Model.Backend.LUID adapterId, bool isNotIntelAdapter = true)
        {
            try
            {
                // The shared state is reset first because the decoders append to SupportedModes
                // and read these structures; stale entries from an earlier display would otherwise
                // leak into this result.
                SupportedModes = new List<SupportedMode>();
                generalInformation = new GeneralInformation();
                oEDID_VERSION1_STRUCTURE_BLOCK1 = new EDID_VERSION1_STRUCTURE();
                oEDID_VERSION1_STRUCTURE_BLOCK2 = new EDID_VERSION1_STRUCTURE();
                oEDID_VERSION1_BLOCK2 = new EDID_VERSION1_STRUCTURE_BLOCK2();
                generalInformation.DisplayId = displayId;

                var displayAdapter = DisplayManager.Instance.GetDisplayAdapter(displayId, adapterId);
                generalInformation.IntelAdapter = displayAdapter.intelAdapter;
                // With the optional parameter left true, an adapter whose flag is false returns at
                // once with only DisplayId and that flag set; passing false sends every adapter
                // down the EDID path.
                if (!displayAdapter.intelAdapter && isNotIntelAdapter)
                {
                    return Newtonsoft.Json.JsonConvert.SerializeObject(generalInformation);
                }
                // The adapter's connector type stands when no escape interface exists; the escape
                // interface overwrites it below.
                generalInformation.ConnectorType = displayAdapter.monitorType;

                // Get Edid Raw Info
                byte[] block0 = new byte[128];
                // Everything below needs the escape interface. Without one, the result keeps only
                // the adapter-level fields.
                var escapeCallInterface = new PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.EscapeCall().GetEscapeInterface(displayId);
                if (escapeCallInterface != null)
                {
                    generalInformation.ConnectorType = escapeCallInterface.GetConnectorInfo(displayId);
                    // Any status other than Success skips all EDID parsing, including the mode
                    // list and HDCP.
                    if ((uint)escapeCallInterface.GetEDID(displayId, 0, ref block0) == (uint)NativeMethods.NTStatus.Success)
                    {
                        Data = block0;
                        generalInformation.EDIDBlock1Byte = block0;
                        oEDID_VERSION1_STRUCTURE_BLOCK1 = DriverInterface<EDID_VERSION1_STRUCTURE>.GetStructure(block0);
                        VersionEdid = BitConverter.ToInt16(oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_EDIDVersion, 0);
                        byte[] block1 = new byte[128];
                        // Block 1 is requested only when block 0 announces extensions. If that
                        // read fails, the block 1 structures stay as freshly constructed defaults.
                        if ((oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_ExtensionFlag != 0) && (uint)escapeCallInterface.GetEDID(displayId, 1, ref block1) == (uint)NativeMethods.NTStatus.Success)
                        {
                            Data2 = block1;
                            generalInformation.EDIDBlock2 = true;
                            generalInformation.EDIDBlock2Byte = block1;
                            oEDID_VERSION1_STRUCTURE_BLOCK2 = DriverInterface<EDID_VERSION1_STRUCTURE>.GetStructure(block1);
                            oEDID_VERSION1_BLOCK2 = DriverInterface<EDID_VERSION1_STRUCTURE_BLOCK2>.GetStructure(block1);
                        }
                        // The hex dump reads Data and Data2 directly, so it must run after they
                        // are assigned above.
                        generalInformation.FullEDID = GetEdidRawData();
                        generalInformation.SerialNo = GetSerialNo(oEDID_VERSION1_STRUCTURE_BLOCK1);
                        // Bit 7 of byte 20 separates digital from analog input.
                        generalInformation.DisplayType = ReadBit((20), 7) ? DisplayType.Digital : DisplayType.Analog;
                        generalInformation.DDC2Protocol = true;
                        // The stored byte is decoded as (value + 100) / 100, so 120 gives 2.2.
                        generalInformation.Gamma = (ReadByte((23)) + 100) / 100.0;
                        // Bytes 21 and 22 are multiplied by 0.393701, inches per centimetre, and
                        // rounded to two places; 53 gives 20.87.
                        generalInformation.HorizontalSize = Math.Round(ReadByte((21)) * 0.393701, 2);
                        generalInformation.VerticalSize = Math.Round(ReadByte((22)) * 0.393701, 2);
                        // Bits 7, 6 and 5 of byte 24 give the standby, suspend and active-off
                        // flags.
                        generalInformation.DPMSStandby_Supported = ReadBit((24), 7);
                        generalInformation.DPMSSuspend_Supported = ReadBit((24), 6);
                        generalInformation.DPMSActiveOff_Supported = ReadBit((24), 5);
                        generalInformation.AdapterId = displayAdapter.adapterID;
                        generalInformation.DisplayName = displayAdapter.monitorName;

                        ConnectorFeatures connectorInfo = new ConnectorFeatures();
                        // Adaptive sync comes from the connector, not the EDID. The rates are
                        // copied only when the connector reports support; otherwise they keep
                        // their defaults.
                        DisplayConnector.GetAdaptiveSyncInfo(displayId, ref connectorInfo.adaptiveSync);
                        generalInformation.AdaptiveSyncInfo = new AdaptiveSyncInfo();
                        generalInformation.AdaptiveSyncInfo.Supported = connectorInfo.adaptiveSync.Supported;
                        if (generalInformation.AdaptiveSyncInfo.Supported)
                        {
                            generalInformation.AdaptiveSyncInfo.MaxRefreshRate = (int)connectorInfo.adaptiveSync.MaxRefreshRate;
                            generalInformation.AdaptiveSyncInfo.MinRefreshRate = (int)connectorInfo.adaptiveSync.MinRefreshRate;
                        }

                        // EdidVersion must be set before the decoders run, because both check
                        // Major == 1 and return without adding modes otherwise.
                        EdidVersion = new(ReadByte(18), ReadByte(19));

                        // Calculate base modes
                        GetBaseModes();

                        // Calculate CEA extensions
                        if (oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_ExtensionFlag != 0)
                        {
                            GetCEAExtendedModes();
                        }

                        generalInformation.SupportedModes = new List<SupportedMode>();
                        // The final order is width, then height, then refresh rate, so decoder
                        // order does not shape the output. Entries that tie on all three differ
                        // only in scan order and keep the order they were added in, because
                        // OrderBy is stable.
                        generalInformation.SupportedModes = SupportedModes.OrderBy(order => order.Width).ThenBy(order => order.Height).ThenBy(order => order.RefreshRate).ToList();

                        // Get HDCP Constants
                        HDCPData hdcpData = Newtonsoft.Json.JsonConvert.DeserializeObject<HDCPData>(new PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.EscapeCall().GetEscapeInterface(displayAdapter.adapterID).GetDisplayHDCPInfo((uint)displayId));
                        // The HDCP query opens an escape interface by adapter id rather than
                        // display id. HDCPEnabled is set only when the reply reports Success; a
                        // reply that cannot be read as an object ends in the catch below.
                        if (hdcpData.Success) { generalInformation.HDCPEnabled = hdcpData.HDCPConstants; }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message and inner exception are logged; the fields already filled are
                // still serialized after this.
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetDisplayInformation. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(generalInformation);
        }

        /// <summary>
        /// Reads one raw EDID block for a display named by its UID. It works without the static
        /// fields above and does not change them.
        /// </summary>
        public static NativeMethods.NTStatus GetEDID(string displayUID, uint blockNum, ref byte[] edid)
        {
            // The status starts as Unsuccessful, so an unknown display id or an exception returns
            // it and leaves edid untouched.
            NativeMethods.NTStatus ntStatus = NativeMethods.NTStatus.Unsuccessful;
            try
            {
                // A return of -1 means the UID matched no display.
                int displayId = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                if (displayId != -1)
                {
                    // The escape call fills edid and its status is passed back unchanged; nothing
                    // here parses the bytes.
                    ntStatus = new EscapeCall().GetEscapeInterface(displayId).GetEDID(displayId, blockNum, ref edid);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetEDID. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
            }
            return ntStatus;
        }

        /// <summary>
        /// Offsets are into block 0 only. Data must be set, and an offset outside it throws.
        /// </summary>
        public static byte ReadByte(int bytesOffset)
        {
            return Data[bytesOffset];
        }

        /// <summary>
        /// Returns bitCounts bits, starting at bitsOffset within the byte at bytesOffset, as an
        /// unsigned value of up to 64 bits.
        /// </summary>
        public static ulong ReadInt(int bytesOffset, int bitsOffset, int bitCounts)
        {
            // A bit offset of 8 or more picks the byte on its own: bitsOffset 12 reads byte 1 from
            // bit 4, and the bytesOffset passed in is replaced.
            if (bitsOffset >= NUMBITSINBYTE)
            {
                bytesOffset = bitsOffset / NUMBITSINBYTE;
                bitsOffset %= NUMBITSINBYTE;
            }
            // Only ceil(bitCounts / 8) bytes are copied. They are then zero-padded to eight so the
            // little-endian assembly below always has eight bytes to read.
            byte[] bytes = ReadBytes(bytesOffset, (int)Math.Ceiling(bitCounts / (double)NUMBITSINBYTE));
            Array.Resize(ref bytes, 8);
            // Little-endian, so bytes[0] becomes the lowest byte of the 64-bit value.
            uint low = (uint)(bytes[0] | (bytes[1] << 8) | (bytes[2] << 16) | (bytes[3] << 24));
            ulong high = ((uint)bytes[4] | ((uint)bytes[5] << 8) | ((uint)bytes[6] << 16) | ((uint)bytes[7] << 24));
            ulong value = (high << 32) | low;

            if (bitsOffset > 0)
                value >>= bitsOffset;

            // Shifting left and then right by 64 - bitCounts clears everything above the requested
            // width. For one bit the shift is 63: byte 0x80 read from bit 7 gives 1 after the
            // earlier shift, and the mask keeps just that 1.
            bitCounts = (64 - bitCounts);
            value = value << bitCounts >> bitCounts;
            return value;
        }

        /// <summary>
        /// Copies from block 0; Array.Copy throws if the range runs past the end of Data.
        /// </summary>
        public static byte[] ReadBytes(int bytesOffset, int bytesCount)
        {
            byte[] bytes = new byte[bytesCount];
            Array.Copy(Data, bytesOffset, bytes, 0, bytesCount);
            return bytes;
        }

        /// <summary>
        /// True when the chosen bit is set: ReadBit(24, 7) on 0xE0 returns true and ReadBit(24, 4)
        /// returns false.
        /// </summary>
        public static bool ReadBit(int bytesOffset, int bitsOffset)
        {
            return ReadInt(bytesOffset, bitsOffset, 1) != 0;
        }

        /// <summary>
        /// Looks for a descriptor with header 00 00 00 FF 00 in the slots at offsets 18, 36 and 54
        /// of the detailed area and returns its text, or an empty string when none match. Only the
        /// first match is used, and the slot at offset 0 is not examined.
        /// </summary>
        private static string GetSerialNo(EDID_VERSION1_STRUCTURE edidInfo)
        {
            StringBuilder sb = new StringBuilder();

            if (edidInfo.ucEDID_DetailedRates[18] == 0 && edidInfo.ucEDID_DetailedRates[19] == 0 && edidInfo.ucEDID_DetailedRates[20] == 0 && edidInfo.ucEDID_DetailedRates[21] == 255 && edidInfo.ucEDID_DetailedRates[22] == 0)
            {
                // Reads the 13 bytes after the five-byte header, 23 through 35. Line feeds and
                // bytes of 128 or more are dropped, while padding spaces are kept.
                for (int i = 23; i < 36; i++)
                {
                    char newLineChar = Convert.ToChar(edidInfo.ucEDID_DetailedRates[i], CultureInfo.InvariantCulture);
                    if (newLineChar != '\n' && newLineChar < 128)
                    {
                        sb.Append(newLineChar);
                    }
                }
            }
            else if (edidInfo.ucEDID_DetailedRates[36] == 0 && edidInfo.ucEDID_DetailedRates[37] == 0 && edidInfo.ucEDID_DetailedRates[38] == 0 && edidInfo.ucEDID_DetailedRates[39] == 255 && edidInfo.ucEDID_DetailedRates[40] == 0)
            {
                for (int i = 41; i < 54; i++)
                {
                    char newLineChar = Convert.ToChar(edidInfo.ucEDID_DetailedRates[i], CultureInfo.InvariantCulture);
                    if (newLineChar != '\n' && newLineChar < 128)
                    {
                        sb.Append(newLineChar);
                    }
                }
            }
            else if (edidInfo.ucEDID_DetailedRates[54] == 0 && edidInfo.ucEDID_DetailedRates[55] == 0 && edidInfo.ucEDID_DetailedRates[56] == 0 && edidInfo.ucEDID_DetailedRates[57] == 255 && edidInfo.ucEDID_DetailedRates[58] == 0)
            {
                for (int i = 59; i < 72; i++)
                {
                    char newLineChar = Convert.ToChar(edidInfo.ucEDID_DetailedRates[i], CultureInfo.InvariantCulture);
                    if (newLineChar != '\n' && newLineChar < 128)
                    {
                        sb.Append(newLineChar);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Single gate into SupportedModes. A mode is added only if width, height and refresh are
        /// all nonzero, its scan order is not CUI_SCANORDER_UNKNOWN, and no entry already has the
        /// same size, refresh and scan order. The first copy wins, so a mode listed as both a
        /// standard and a detailed timing appears once.
        /// </summary>
        private static void AddSupportedMode(SupportedMode mode)
        {
            bool flag = (mode.Height != 0 && mode.Width != 0 && mode.RefreshRate != 0);
            if (!SupportedModes.Exists(x => x.Height == mode.Height && x.Width == mode.Width && x.RefreshRate == mode.RefreshRate && x.bInterlaced == mode.bInterlaced) && flag && mode.bInterlaced != SCAN_LINE_ORDER.CUI_SCANORDER_UNKNOWN)
            {
                SupportedModes.Add(mode);
            }
        }

        // CALCULATION OF BASE MODES
        // This function uses established timings and standard timings to create available mode list
        private static void GetBaseModes()
        {
            try
            {
                int baseModes = 0;
                int count = 0;

                // Only the version 1 layout is decoded; any other major version adds no base
                // modes.
                if (EdidVersion.Major == 1)
                {
                    EDID_MODE mode = default;
                    int edidIndex = 0, bitRef = 0, baseIndex = 0;

                    // The EDID_MODES index is the byte index times 8 plus the bit position counted
                    // from the most significant bit. Byte 0 = 0x21 sets bits 5 and 0, giving
                    // indices 2 and 7; bit 7 of byte 1 gives index 8.
                    for (edidIndex = 0; edidIndex < NUMESTABLISHEDRATES; edidIndex++)
                    {
                        // count is the bit mask: it starts at 0x80 and is halved after each bit.
                        count = MODEMASK;
                        baseIndex = edidIndex * NUMBITSINBYTE;

                        for (bitRef = 0; bitRef < NUMBITSINBYTE; bitRef++)
                        {
                            if ((oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_EstablishedRates[edidIndex] & count) != 0)
                            {
                                if ((bitRef + baseIndex) < MAX_EDID_MODES)
                                    mode = EDID_MODES[bitRef + baseIndex];

                                // InterlacedFlag 1 maps to scan-order value 2 and anything else to
                                // 1; every decoder below uses the same mapping.
                                AddSupportedMode(new SupportedMode
                                {
                                    Height = mode.Height,
                                    Width = mode.Width,
                                    RefreshRate = mode.RefreshRate,
                                    bInterlaced = (SCAN_LINE_ORDER)(mode.InterlacedFlag == 1 ? 2 : 1)
                                });
                                ++baseModes;
                            }

                            count >>= 1;

                            // For the third byte this ends the inner loop after its first pass, so
                            // only bit 7 of that byte, index 16, is used.
                            if (edidIndex == 2)
                            {
                                bitRef = NUMBITSINBYTE;
                            }
                        }
                    }

                    bitRef = 0;

                    int refreshRate = 0, aspectRatio = 0;

                    //////
                    /////Standard Modes
                    /////
                    for (edidIndex = 0; edidIndex < NUMSTDRATES; edidIndex++)
                    {
                        // A first byte equal to UNUSED_CODE produces no standard mode. bitRef is
                        // the byte cursor into the two-byte slots and moves on only after a slot
                        // is decoded.
                        if (oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_StandardRates[bitRef] != UNUSED_CODE)
                        {
                            // First byte 0xD1 (209) gives width (209 + 31) * 8 = 1920. Second byte
                            // 0xC0 gives refresh 0 + 60 = 60 and aspect code 3, so the height is
                            // 1920 * 0.5625 = 1080.
                            mode.RefreshRate = (short)((oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_StandardRates[bitRef + UNUSED_CODE] & MASKTODECODESREFRESHRATE) + REFRESHRATEOFFSET);
                            aspectRatio = oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_StandardRates[bitRef + UNUSED_CODE] >> 6;
                            mode.Width = (short)((oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_StandardRates[bitRef] + PIXELOFFSET) * PIXELINCREMENTS);
                            switch (aspectRatio)
                            {
                                case 0:
                                    // Aspect code 0 means 1:1 when the revision byte is below 3
                                    // and 16:10 from revision 3 on, so a width of 1280 gives a
                                    // height of 1280 or 800.
                                    if (oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_EDIDVersion[1] < 3)
                                        mode.Height = mode.Width;
                                    else
                                        mode.Height = (short)(mode.Width * ASPECT_RATIO10_16);
                                    break;
                                case 1:
                                    mode.Height = (short)(mode.Width * ASPECT_RATIO3_4);
                                    break;
                                case 2:
                                    mode.Height = (short)(mode.Width * ASPECT_RATIO4_5);
                                    break;
                                case 3:
                                    mode.Height = (short)(mode.Width * ASPECT_RATIO9_16);
                                    break;
                                default:
                                    break;
                            }

                            if (mode.Width != 0 && mode.Height != 0 && mode.RefreshRate != 0)
                            {
                                AddSupportedMode(new SupportedMode
                                {
                                    Height = mode.Height,
                                    Width = mode.Width,
                                    RefreshRate = mode.RefreshRate,
                                    bInterlaced = (SCAN_LINE_ORDER)(mode.InterlacedFlag == 1 ? 2 : 1)
                                });
                                ++baseModes;
                            }
                            bitRef += 2;
                        }
                        // Detailed descriptors are checked in the same loop; slot edidIndex * 18
                        // is examined only while that offset lies inside the array.
                        var length = oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_DetailedRates.Length;
                        var divide = 1;
                        if ((length / divide) > (edidIndex * 18))
                        {
                            // A slot whose first two bytes are both zero, like the serial
                            // descriptor GetSerialNo matches, is skipped; any other slot is
                            // decoded as a timing.
                            if ((oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_DetailedRates[edidIndex * 18] != 0) || (oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_DetailedRates[(edidIndex * 18) + UNUSED_CODE] != 0))
                            {
                                //////
                                /////Detailed Modes
                                /////
                                EDID_MODE mode1 = default;
                                byte[] dtdMode = new byte[18];
                                int index;
                                for (index = 0; index < 18; index++)
                                {
                                    // Bytes are copied from refreshRate, a running offset that
                                    // grows by 18 for each timing copied. It equals edidIndex * 18
                                    // only as long as every earlier slot held a timing.
                                    dtdMode[index] = oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_DetailedRates[refreshRate + index];
                                }
                                refreshRate += index;

                                var structure = DriverInterface<DTDMODE_STRUCTURE>.GetStructure(dtdMode);
                                mode1 = GetModeFromDTDMode(structure);
                                // A real size with a computed rate of zero or less is given 60 Hz.
                                if ((mode1.Height != 0) && (mode1.Width != 0) && (mode1.RefreshRate <= 0))
                                    mode1.RefreshRate = REFRESHRATEOFFSET;

                                AddSupportedMode(new SupportedMode
                                {
                                    Height = mode1.Height,
                                    Width = mode1.Width,
                                    RefreshRate = mode1.RefreshRate,
                                    bInterlaced = (SCAN_LINE_ORDER)(mode1.InterlacedFlag == 1 ? 2 : 1)
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetBaseModes. Exception:{e.Message + e.InnerException}", LogLevel.Error);
            }
        }

        private static void GetCEAExtendedModes()
        {
            try
            {
                int baseIndex = 0;

                // Check for a CEA extension block
                if (EdidVersion.Major == 1 && oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[0] == Header_Check)
                {
                    // Byte 2 gives the offset where detailed descriptors start, which also ends
                    // the data block area. This path runs only when Major is 1 and block 1's first
                    // byte equals Header_Check.
                    baseIndex = oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[2];
                    // Data blocks are parsed only from revision byte 3 on; earlier revisions go
                    // straight to the descriptors.
                    if (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[1] >= 3)
                    {
                        for (int i = CEA_EDID_HEADER_SIZE; i < baseIndex; i++)
                        {
                            // Header bits 7 to 5 equal to 010 mark a video data block, and the low
                            // five bits give its payload length. Either branch skips the payload
                            // so that the loop's i++ lands on the next header: a header at 4 with
                            // length 7 puts the next one at 12.
                            if ((oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i] & CEA_DATABLOCK_TAG_MASK) == 0x40)
                            {
                                var sum = oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i] & PIXELOFFSET;
                                // Receives the header index; GetModeFromShortVideoDescriptor reads
                                // the sum bytes that follow it.
                                GetModeFromShortVideoDescriptor(i, sum);
                                i += sum;
                            }
                            else
                            {
                                i += (oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[i] & PIXELOFFSET);
                            }
                        }
                    }

                    // Descriptors are read in 18-byte steps from baseIndex while the start offset
                    // stays below 109; starting at 40, the reads begin at 40, 58, 76 and 94. An
                    // all-zero span decodes to width 0, which AddSupportedMode drops.
                    while (baseIndex < MAX_EDID_VIDEO_MODES + 2)
                    {
                        EDID_MODE mode = default;
                        byte[] dtdMode = new byte[18];
                        for (int index = 0; index < 18; index++)
                        {
                            dtdMode[index] = oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[baseIndex + index];
                        }

                        var structure = DriverInterface<DTDMODE_STRUCTURE>.GetStructure(dtdMode);
                        mode = GetModeFromDTDMode(structure);
                        // Here only an exactly zero rate on a real size is replaced with 60 Hz.
                        if ((mode.Height != 0) && (mode.Width != 0) && (mode.RefreshRate == 0))
                            mode.RefreshRate = REFRESHRATEOFFSET;

                        AddSupportedMode(new SupportedMode
                        {
                            Height = mode.Height,
                            Width = mode.Width,
                            RefreshRate = mode.RefreshRate,
                            bInterlaced = (SCAN_LINE_ORDER)(mode.InterlacedFlag == 1 ? 2 : 1)
                        });
                        baseIndex += 18;
                    }
                }
                // The HDMI vendor block scan runs even when the version or tag checks above fail.
                GetCEAExtendedModes4K2K();
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetCEAExtendedModes. Exception:{e.Message + e.InnerException}", LogLevel.Error);
            }
        }

        /// <summary>
        /// Decodes one detailed timing into a mode, with 12-bit active and blanking sizes, refresh
        /// from the pixel clock over total pixels, and the interlace flag. On an exception the
        /// partly filled mode is returned.
        /// </summary>
        private static EDID_MODE GetModeFromDTDMode(DTDMODE_STRUCTURE dtdMode)
        {
            EDID_MODE timingInfo = new EDID_MODE();
            try
            {

                // Active size is the upper nibble of the shared high byte placed above the low
                // byte: high 0x70 and low 0x80 give 0x780, which is 1920.
                int width = ((dtdMode.ucHAHBL_high >> 4) << 8) | dtdMode.ucHA_low;
                int height = ((dtdMode.ucVAVBL_high >> 4) << 8) | dtdMode.ucVA_low;

                // Each total adds the blanking, taken from the lower nibble of the same high byte;
                // 1920 active plus 280 blanking gives 2200.
                int hTotal = (((dtdMode.ucHAHBL_high & 0x0F) << 8) | dtdMode.ucHBL_low) + width;
                int vTotal = (((dtdMode.ucVAVBL_high & 0x0F) << 8) | dtdMode.ucVBL_low) + height;

                // The clock counts 10 kHz steps, hence * 10000: 14850 over 2200 x 1125 gives
                // 148500000 / 2475000 = 60.0. A zero total makes the double quotient infinite or
                // NaN rather than throwing, and the guard below discards that.
                double refreshRate = (double)(dtdMode.wPixelClock * 10000) / (hTotal * vTotal);
                timingInfo.Width = (short)width;
                timingInfo.Height = (short)height;
                // Bit 7 of the flags byte is the interlace flag. For interlaced timings the stored
                // height is doubled.
                timingInfo.InterlacedFlag = (short)((dtdMode.ucFlags & MODEMASK) >> 7);

                if (timingInfo.InterlacedFlag == 1)
                {
                    timingInfo.Height = (short)(timingInfo.Height * 2);
                }

                // Using "d == 0" would lead to some floating point inaccuracies. So applying the epsilon-based comparison approach.
                double eps = 1e-9;

                if (hTotal != 0 && vTotal != 0 && (Math.Abs(refreshRate - 0f) >= eps))
                {

                    // A fractional part above .5 rounds up, so 59.94 gives 60 and 23.976 gives 24;
                    // .5 or less truncates, so 50.5 gives 50.
                    if (refreshRate - (Int16)refreshRate > .5)
                        refreshRate = (Int16)refreshRate + 1;
                    timingInfo.RefreshRate = (Int16)refreshRate;
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetModeFromDTDMode. Exception:{e.Message + e.InnerException}", LogLevel.Error);
            }
            return timingInfo;

        }
        /// <summary>
        /// Walks the length short video descriptors after the header at index and adds every mode
        /// that GetPRMaskModes derives for each code.
        /// </summary>
        private static EDID_MODE GetModeFromShortVideoDescriptor(int index, int length)
        {
            EDID_MODE timingInfo = new EDID_MODE();
            try
            {
                while (length-- > 0)
                {
                    index++;
                    Int16 VIC = oEDID_VERSION1_BLOCK2.ucEDID_Extendedblock[index];
                    // Bit 7 is cleared before lookup, so 0x90 and 0x10 both give code 16. Codes 1
                    // to 107 index EDIDVIDEOMODES at code - 1; anything else, including 0, is
                    // skipped.
                    VIC &= 0x7f;
                    if ((VIC > 0) && (VIC <= MAX_EDID_VIDEO_MODES))
                    {
                        foreach (var displayMode in GetPRMaskModes(VIC - 1))
                        {
                            AddSupportedMode(new SupportedMode
                            {
                                Height = displayMode.Height,
                                Width = displayMode.Width,
                                RefreshRate = displayMode.RefreshRate,
                                bInterlaced = (SCAN_LINE_ORDER)(displayMode.InterlacedFlag == 1 ? 2 : 1)
                            });
                        }

                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetModeFromShortVideoDescriptor. Exception:{e.Message + e.InnerException}", LogLevel.Error);
            }
            return timingInfo;
        }

        /// <summary>
        /// Scans block 1's data blocks for an HDMI vendor block and adds the extra modes listed
        /// there by code, each looked up through Get_4Kx2KModes.
        /// </summary>
        private static void GetCEAExtendedModes4K2K()
        {
            try
            {
                int datalength;
                int sum = 0;
                long IeeeReg = 0;
                var data = oEDID_VERSION1_BLOCK2;
                int offset;

                // Byte 2 minus the four header bytes is the length of the data block area; nothing
                // is scanned when byte 2 is 4 or less.
                if ((data.ucEDID_Extendedblock[2]) > 4)
                {
                    datalength = (data.ucEDID_Extendedblock[2]) - 4;
                    int cnt = 4;
                    while (datalength > 0)
                    {
                        // sum is the payload length held in the low five bits of the header at
                        // cnt.
                        sum = data.ucEDID_Extendedblock[cnt] & 0x1f;
                        if ((data.ucEDID_Extendedblock[cnt] & CEA_DATABLOCK_TAG_MASK) >> 5 == CEA_VENDOR_DATABLOCK)
                        {
                            // cnt moves to the first payload byte so the offsets below are
                            // payload-relative; it is moved back once the block is handled.
                            cnt++;
                            // The three identifier bytes are read little-endian, so bytes 03 0C 00
                            // give 0xC03.
                            if (((data.ucEDID_Extendedblock[cnt + 2] << 16) | (data.ucEDID_Extendedblock[cnt + 1] << 8) | (data.ucEDID_Extendedblock[cnt])) == CEA_HDMI_IEEE_REG_ID)
                            {
                                // The payload must be longer than 7 bytes for the flag byte at cnt
                                // + 7 to belong to this block.
                                bool sumIsHigherThanLimit = sum > 7;

                                byte hdmiVideoPresent = (data.ucEDID_Extendedblock[cnt + 7]);
                                // Bit 5 of the flag byte must be set for the code list to exist.
                                // Bits 7 and 6 each add two bytes before it, so the length byte
                                // sits at cnt + 9, 11 or 13 and the codes start one byte later.
                                if (sumIsHigherThanLimit && (hdmiVideoPresent & (MODEMASK / 4)) != 0)
                                {
                                    if ((hdmiVideoPresent & MODEMASK) != 0)
                                    {
                                        if ((hdmiVideoPresent & (MODEMASK / 2)) != 0)
                                        {
                                            // In each branch the code count is the top three bits
                                            // of the length byte, so 0x40 gives 2 codes.
                                            IeeeReg = ((data.ucEDID_Extendedblock[cnt + 13]) & CEA_DATABLOCK_TAG_MASK) >> 5;
                                            offset = 14;
                                        }
                                        else
                                        {
                                            IeeeReg = ((data.ucEDID_Extendedblock[cnt + 11]) & CEA_DATABLOCK_TAG_MASK) >> 5;
                                            offset = 12;
                                        }
                                    }
                                    else
                                    {
                                        IeeeReg = ((data.ucEDID_Extendedblock[cnt + 9]) & CEA_DATABLOCK_TAG_MASK) >> 5;
                                        offset = 10;
                                    }

                                    // IeeeReg holds the code count here. A code not in the table
                                    // comes back with width 0 and is skipped.
                                    for (int i = 0; i < IeeeReg; i++)
                                    {
                                        EDIDVIDEOMODE stEdidVideoMode;
                                        stEdidVideoMode = Get_4Kx2KModes(data.ucEDID_Extendedblock[cnt + offset + i]);
                                        if ((stEdidVideoMode.TimingInfo.Width) > 0)
                                        {
                                            var modeInfo = new EDID_MODE()
                                            {
                                                Width = stEdidVideoMode.TimingInfo.Width,
                                                Height = stEdidVideoMode.TimingInfo.Height,
                                                RefreshRate = stEdidVideoMode.TimingInfo.RefreshRate,
                                                InterlacedFlag = stEdidVideoMode.TimingInfo.InterlacedFlag
                                            };
                                            AddSupportedMode(new SupportedMode
                                            {
                                                Height = modeInfo.Height,
                                                Width = modeInfo.Width,
                                                RefreshRate = modeInfo.RefreshRate,
                                                bInterlaced = (SCAN_LINE_ORDER)(stEdidVideoMode.TimingInfo.InterlacedFlag == 1 ? 2 : 1)
                                            });
                                        }
                                    }
                                }
                            }
                            // Moves cnt back to the header so the step below covers the header
                            // plus its payload.
                            cnt--;
                        }
                        // A header at 4 with length 10 puts the next header at 15 and takes 11
                        // from the remaining length; the loop ends once that length is used up.
                        datalength = datalength - (sum + 1);
                        cnt = cnt + (sum + 1);
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetCEAExtendedModes4K2K. Exception:{e.Message + e.InnerException}", LogLevel.Error);
            }
        }

        /// <summary>
        /// Searches the first four entries of EDIDV1VideoModes4K for a matching indexTable. With no
        /// match the returned mode keeps zero fields.
        /// </summary>
        private static EDIDVIDEOMODE Get_4Kx2KModes(long ulVICIndex)
        {
            EDIDVIDEOMODE stEdidVideoMode = new EDIDVIDEOMODE();
            try
            {
                for (int i = 0; i < 4; i++)
                {
                    if (EDIDV1VideoModes4K[i].indexTable == ulVICIndex)
                    {
                        stEdidVideoMode.TimingInfo = EDIDV1VideoModes4K[i].TimingInfo;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"Get_4Kx2KModes. Exception:{e.Message + e.InnerException}", LogLevel.Error);
            }
            return stEdidVideoMode;
        }

        /// <summary>
        /// Expands one table entry into one or more modes by its prMask: 0xC gives full and half
        /// width, 0x8 gives full, half and quarter, 0x2 gives half only, and 0x1, 0xA or any other
        /// value gives the entry as is. Height, refresh and interlace are copied unchanged in every
        /// case.
        /// </summary>
        private static List<EDID_MODE> GetPRMaskModes(int mode)
        {
            List<EDID_MODE> modes = new List<EDID_MODE>();
            try
            {
                switch (EDIDVIDEOMODES[mode].prMask)
                {
                    case 0x1:
                        var mode0 = new EDID_MODE()
                        {
                            Height = EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = EDIDVIDEOMODES[mode].TimingInfo.Width,
                            RefreshRate = EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };
                        modes.Add(mode0);
                        break;

                    case 0xC:
                        var mode1 = new EDID_MODE()
                        {
                            Height = EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = EDIDVIDEOMODES[mode].TimingInfo.Width,
                            RefreshRate = EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };

                        modes.Add(mode1);

                        // Integer division truncates, so 1440 / 2 gives 720 and 2880 / 4 also
                        // gives 720.
                        var mode2 = new EDID_MODE()
                        {
                            Height = EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = (Int16)(EDIDVIDEOMODES[mode].TimingInfo.Width / 2),//Half
                            RefreshRate = EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };

                        modes.Add(mode2);
                        break;

                    case 0x8:
                        var mode3 = new EDID_MODE()
                        {
                            Height = EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = EDIDVIDEOMODES[mode].TimingInfo.Width,
                            RefreshRate = EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };

                        modes.Add(mode3);

                        var mode4 = new EDID_MODE()
                        {
                            Height = EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = (Int16)(EDIDVIDEOMODES[mode].TimingInfo.Width / 2),//Half
                            RefreshRate = EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };

                        modes.Add(mode4);

                        var mode5 = new EDID_MODE()
                        {
                            Height = EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = (Int16)(EDIDVIDEOMODES[mode].TimingInfo.Width / 4),//Quarter
                            RefreshRate = EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };

                        modes.Add(mode5);
                        break;

                    case 0xA:
                        var mode6 = new EDID_MODE()
                        {
                            Height = EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = EDIDVIDEOMODES[mode].TimingInfo.Width,
                            RefreshRate = EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };

                        modes.Add(mode6);
                        break;

                    case 0x2:
                        var mode7 = new EDID_MODE()
                        {
                            Height = EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = (Int16)(EDIDVIDEOMODES[mode].TimingInfo.Width / 2),//Half
                            RefreshRate = EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };

                        modes.Add(mode7);
                        break;

                    default:
                        var mode8 = new EDID_MODE()
                        {
                            Height = EDIDVIDEOMODES[mode].TimingInfo.Height,
                            Width = EDIDVIDEOMODES[mode].TimingInfo.Width,
                            RefreshRate = EDIDVIDEOMODES[mode].TimingInfo.RefreshRate,
                            InterlacedFlag = EDIDVIDEOMODES[mode].TimingInfo.InterlacedFlag
                        };

                        modes.Add(mode8);
                        break;
                }
            }
            catch (Exception e)
            {
                // A code outside EDIDVIDEOMODES throws at the switch, before any mode is added, so
                // an empty list is returned.
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetPRMaskModes. Exception:{e.Message + e.InnerException}", LogLevel.Error);
            }
            return modes;
        }
        /// <summary>
        /// Formats block 0, and block 1 when extensions are announced, as uppercase hex with
        /// sixteen bytes per line and a space after each byte.
        /// </summary>
        private static string GetEdidRawData()
        {
            StringBuilder EDIDRawData = new StringBuilder();
            try
            {
                uint i = 0;
                // i takes 0, 16, and so on up to 112, so eight rows cover all 128 bytes and i + 15
                // tops out at 127.
                for (i = 0; i < 126; i += 16)
                {
                    EDIDRawData.Append((Data[i]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                       + (Data[i + 1]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                       + (Data[i + 2]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                       + (Data[i + 3]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                       + (Data[i + 4]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                       + (Data[i + 5]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                       + (Data[i + 6]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                       + (Data[i + 7]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                       + (Data[i + 8]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                       + (Data[i + 9]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                       + (Data[i + 10]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                       + (Data[i + 11]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                       + (Data[i + 12]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                       + (Data[i + 13]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                       + (Data[i + 14]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                       + (Data[i + 15]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " ");
                    EDIDRawData.AppendLine();
                }

                // A blank line separates the blocks. The inner dump runs once for each extension
                // counted in ucEDID_ExtensionFlag, and every pass prints Data2; a null Data2
                // throws, so the text built so far is returned.
                if (oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_ExtensionFlag != 0)
                {
                    EDIDRawData.AppendLine();
                    for (var k = 1; k <= oEDID_VERSION1_STRUCTURE_BLOCK1.ucEDID_ExtensionFlag; k++)
                    {
                        for (i = 0; i < 126; i += 16)
                        {
                            EDIDRawData.Append((Data2[i]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                               + (Data2[i + 1]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                               + (Data2[i + 2]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                               + (Data2[i + 3]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                               + (Data2[i + 4]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                               + (Data2[i + 5]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                               + (Data2[i + 6]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                               + (Data2[i + 7]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                               + (Data2[i + 8]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                               + (Data2[i + 9]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                               + (Data2[i + 10]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                               + (Data2[i + 11]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                               + (Data2[i + 12]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                               + (Data2[i + 13]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                               + (Data2[i + 14]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " "
                                               + (Data2[i + 15]).ToString("X2", CultureInfo.CreateSpecificCulture("en-US")) + " ");
                            EDIDRawData.AppendLine();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetEdidRawData. Exception:{e.Message + e.InnerException}", LogLevel.Error);
            }
            return EDIDRawData.ToString();
        }
    }
}

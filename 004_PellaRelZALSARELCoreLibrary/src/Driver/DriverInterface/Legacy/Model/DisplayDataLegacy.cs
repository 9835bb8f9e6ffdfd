/*
 * Defines the constants, enums and byte-packed structures exchanged with a display driver's escape
 * interface, along with converters between the app's custom-mode models and the driver's packed
 * layouts. Most structs use sequential layout with Pack = 1, so fields sit back to back with no
 * alignment padding and their order must match the driver's exactly. A custom mode travels as a
 * CUI_ESC_CUSTOM_MODE whose 23-byte CustomModeData buffer holds either the 12-byte standard layout
 * or the 23-byte detailed layout. Callers fill a BasicCustomMode or AdvancedCustomMode and pack it
 * with the matching Set, then store it through SetStandardMode or SetDetailedMode. Reading runs
 * the same pairs in reverse, through GetStandardMode or GetDetailedMode and then Get. Several
 * argument structs embed others, so the sizes of CUI_ESC_TOPOLOGY and CUI_ESC_MODE_INFO feed into
 * every struct that contains them.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{
    public static class DisplayDataLegacy
    {
        /// <summary>
        /// Sizes for inline arrays: CUI_ESC_MAX_PATHS sets the path slots in CUI_ESC_TOPOLOGY and
        /// CUI_ESC_VAL_ADV_CFG_MODE_ARGS, CUI_ESC_MAX_VIEWS sets the rational entries in
        /// CUI_ESC_CONVERT_RR_RATIONAL_ARGS, and CUI_ESC_MAX_DISPLAYS sets the UID slots in
        /// CUI_ESC_DISPLAY_LIST, so changing one changes the marshalled size of those structs.
        /// </summary>
        public const int CUI_ESC_MAX_PATHS = 3;
        public const int CUI_ESC_MAX_NUM_BEZEL = 2;
        public const int CUI_ESC_MAX_VIEWS = 8;
        public const int CUI_ESC_MAX_PIPES = 4;
        public const int CUI_ESC_MAX_DISPLAYS = 32;
        public const int CUI_ESC_MAX_DPSTATES = 10;
        /// <summary>
        /// Byte length of CUI_ESC_STANDARD_CUSTOM_MODE: 2+2+1+1+1+4 bytes fill offsets 0 to 10, and
        /// the shared byte at 11 makes 12; SetStandardMode copies exactly this many bytes.
        /// </summary>
        private const int StandardModeSize = 12;
        /// <summary>
        /// Byte length of CUI_ESC_DETAILED_CUSTOM_MODE: three single bytes at offsets 0 to 2 plus
        /// ten UInt16 values from offset 3 end at 23, which is also the fixed size of
        /// CustomModeData, so the buffer fits the larger of the two layouts.
        /// </summary>
        private const int DetailedModeSize = 23;
        private const int DefaultColorInfo = 14;

        /// <summary>
        /// Type of CUI_ESC_GET_VALID_CONFIGS_ARGS.ulSpecificConfig; being uint-based, it marshals
        /// as four bytes.
        /// </summary>
        public enum COM_DEVICE_MODE : uint
        {
            COM_DDMODE_SINGLE_PIPE = 0,
            COM_DDMODE_DUALVIEW_TWIN = 1,
            COM_DDMODE_DUALVIEW_TWINPLUS = 2,
            COM_DDMODE_MDS = 3,
            COM_DDMODE_DUALVIEW_CINEMA = 4,
            COM_DDMODE_DUALVIEW_MULTI = 5,
            COM_DDMODE_DUALVIEW_HOR_COLLAGE = 6,
            COM_DDMODE_DUALVIEW_VER_COLLAGE = 7,
            COM_DDMODE_TRIVIEW = 8,
            COM_DDMODE_QUADVIEW = 9,
            COM_DDMODE_TRIVIEW_CLONE = 10,
            COM_DDMODE_TRIVIEW_HOR_COLLAGE = 11,
            COM_DDMODE_TRIVIEW_VER_COLLAGE = 12
        };

        /// <summary>
        /// Byte-sized and numbered implicitly from UNKNOWN_TYPE = 0, so CRT is 1, HDMI is 3 and
        /// TILED_DISPLAY is 11; MAX_TYPES comes out as 12, the count of the entries before it.
        /// </summary>
        public enum CUI_DISPLAY_TYPE : Byte
        {
            UNKNOWN_TYPE = 0,
            CRT,
            DVI,
            HDMI,
            DISPLAYPORT,
            EMBEDDED_DISPLAYPORT,
            LFP_MIPI,
            WIRELESS_DISPLAY_TPV,
            WDE,
            WIRELESS_DISPLAY,
            COLLAGE_DISPLAY,
            TILED_DISPLAY,
            MAX_TYPES
        };

        /// <summary>
        /// Explicit offsets pin the 12-byte standard custom-mode layout. ucScanTypeMask and
        /// bInterlaced share byte 11, so writing either overwrites the other. eTimingStd is a
        /// four-byte enum at the unaligned offset 7, which the explicit offsets allow.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_STANDARD_CUSTOM_MODE
        {
            [FieldOffset(0)]
            public UInt16 usXRes;
            [FieldOffset(2)]
            public UInt16 usYRes;
            [FieldOffset(4)]
            public Byte ucRRValue;
            [FieldOffset(5)]
            public Byte ucBppMask;
            [FieldOffset(6)]
            public Byte ucUnderScanPerct;
            [FieldOffset(7)]
            public CUI_ESC_CUSTOM_MODE_TIMING_STD eTimingStd;
            [FieldOffset(11)]
            public Byte ucScanTypeMask;
            [FieldOffset(11)]
            public Byte bInterlaced;

            /// <summary>
            /// Copies a BasicCustomMode into the packed fields. The scan mask is taken as given,
            /// and bit 0 is then forced on when bInterlaced is 1: a mask of 0x02 with bInterlaced 1
            /// becomes 0x03, while bInterlaced 0 leaves 0x02 as it is. Because bInterlaced aliases
            /// byte 11, reading it afterwards returns the whole mask.
            /// </summary>
            public void Set(BasicCustomMode modeData)
            {
                usXRes = modeData.usXRes;
                usYRes = modeData.usYRes;
                ucRRValue = modeData.ucRRValue;
                ucBppMask = modeData.ucBppMask;
                ucUnderScanPerct = modeData.ucUnderScanPerct;
                // The cast maps one enum onto the other by numeric value, so the model's timing
                // values are matched to this enum's 1 to 5 by number, not by name.
                eTimingStd = (CUI_ESC_CUSTOM_MODE_TIMING_STD)modeData.eTimingStd;
                ucScanTypeMask = modeData.ucScanTypeMask;
                if (modeData.bInterlaced == 1)
                {
                    ucScanTypeMask = (byte)(ucScanTypeMask|1);
                }
            }

            /// <summary>
            /// Builds a BasicCustomMode from the packed fields. The scan mask itself is not copied
            /// back. Interlacing is reported only through bInterlaced, which is set to 1 when bit 0
            /// of the mask is set and otherwise left at its initial value, so a mask of 0x02 yields
            /// no interlace flag.
            /// </summary>
            public BasicCustomMode Get()
            {
                BasicCustomMode modeData = new BasicCustomMode
                {
                    usXRes = usXRes,
                    usYRes = usYRes ,
                    ucRRValue = ucRRValue ,
                    ucBppMask = ucBppMask,
                    ucUnderScanPerct = ucUnderScanPerct,
                    eTimingStd = (ModeTimingStd)eTimingStd,
                };
                if ((ucScanTypeMask & 1) != 0)
                {
                    modeData.bInterlaced = 1;
                }
                return modeData;
            }
        }

        /// <summary>
        /// Explicit offsets pin the 23-byte detailed layout. Offset 1 is shared by ucPolarityMask,
        /// bHSyncPolarity and bVSyncPolarity, and offset 2 by ucScanTypeMask and bInterlaced, so
        /// each group of names is a view of one byte. The timing values are UInt16 at odd offsets
        /// from 3 to 21.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_DETAILED_CUSTOM_MODE
        {
            [FieldOffset(0)]
            public Byte ucBppMask;
            [FieldOffset(1)]
            public Byte ucPolarityMask;
            [FieldOffset(1)]
            public Byte bHSyncPolarity;
            [FieldOffset(1)]
            public Byte bVSyncPolarity;
            [FieldOffset(2)]
            public Byte ucScanTypeMask;
            [FieldOffset(2)]
            public Byte bInterlaced;
            [FieldOffset(3)]
            public UInt16 usHActive;
            [FieldOffset(5)]
            public UInt16 usHFrontPorch;
            [FieldOffset(7)]
            public UInt16 usHBackPorch;
            [FieldOffset(9)]
            public UInt16 usHSyncWidth;
            [FieldOffset(11)]
            public UInt16 usHScanRate;
            [FieldOffset(13)]
            public UInt16 usVActive;
            [FieldOffset(15)]
            public UInt16 usVFrontPorch;
            [FieldOffset(17)]
            public UInt16 usVBackPorch;
            [FieldOffset(19)]
            public UInt16 usVSyncWidth;
            [FieldOffset(21)]
            public UInt16 usVScanRate;

            /// <summary>
            /// Packs an AdvancedCustomMode. The polarity byte starts from the model's mask and
            /// gains bit 0 for horizontal and bit 1 for vertical sync polarity, so a mask of 0 with
            /// both flags at 1 becomes 3. The scan byte is not taken from the model: it keeps its
            /// current value in this struct and only gains bit 0 when bInterlaced is 1.
            /// </summary>
            public void Set(AdvancedCustomMode modeData)
            {
                ucBppMask = modeData.ucBppMask;
                ucPolarityMask = modeData.ucPolarityMask;
                if (modeData.bHSyncPolarity == 1) { ucPolarityMask = (byte)(ucPolarityMask | 1); }
                if (modeData.bVSyncPolarity == 1) { ucPolarityMask = (byte)(ucPolarityMask | 2); }
                if (modeData.bInterlaced == 1) { ucScanTypeMask = (byte)(ucScanTypeMask | 1); }
                usHActive = modeData.usHActive;
                usHFrontPorch = modeData.usHFrontPorch;
                usHBackPorch = modeData.usHBackPorch;
                usHSyncWidth = modeData.usHSyncWidth;
                usHScanRate = modeData.usHScanRate;
                usVActive = modeData.usVActive;
                usVFrontPorch = modeData.usVFrontPorch;
                usVBackPorch = modeData.usVBackPorch;
                usVSyncWidth = modeData.usVSyncWidth;
                // The product is cast to ushort, so it only fits for rates up to 655.35; a rate of
                // 60 is stored as 6000.
                usVScanRate = (ushort)(modeData.usVScanRate * 100); //Interface expects hertz x100 eg: 50.0Hz to 5000
            }

            /// <summary>
            /// Unpacks into an AdvancedCustomMode. The raw polarity mask is copied whole and is
            /// also split into two flags: bit 0 goes to bHSyncPolarity and bit 1 to bVSyncPolarity.
            /// </summary>
            public AdvancedCustomMode Get()
            {
                AdvancedCustomMode modeData = new AdvancedCustomMode
                {
                    ucBppMask = ucBppMask,
                    ucPolarityMask = ucPolarityMask,
                };
                if ((ucPolarityMask & 1) != 0) { modeData.bHSyncPolarity = 1; }
                if ((ucPolarityMask & 2) != 0) { modeData.bVSyncPolarity = 1; }
                // When bit 0 of the scan mask is set, bInterlaced receives the shared byte itself,
                // so a mask of 0x03 gives the model a value of 3 rather than 1.
                if ((ucScanTypeMask & 1) != 0)
                {
                    modeData.bInterlaced = bInterlaced;
                }
                modeData.usHActive = usHActive;
                modeData.usHFrontPorch = usHFrontPorch;
                modeData.usHBackPorch = usHBackPorch;
                modeData.usHSyncWidth = usHSyncWidth;
                modeData.usHScanRate = usHScanRate;
                modeData.usVActive = usVActive;
                modeData.usVFrontPorch = usVFrontPorch;
                modeData.usVBackPorch = usVBackPorch;
                modeData.usVSyncWidth = usVSyncWidth;
                // Integer division drops the fraction, so a stored 5994 comes back as 59; a Set
                // then Get round trip does not keep fractional rates.
                modeData.usVScanRate = (ushort)(usVScanRate / 100); //Interface provides hertz x100 eg: 50.0Hz to 5000
                return modeData;
            }
        }

        /// <summary>
        /// Sequential packed wrapper holding a four-byte mode type, a two-byte color field and then
        /// the 23-byte mode buffer, 29 bytes in all. CustomModeData is an array, so copying this
        /// struct copies only the reference, and copies share one buffer until SetDetailedMode
        /// swaps it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_CUSTOM_MODE
        {
            public CUI_ESC_CUSTOM_MODE_TYPE eCustomModeType;
            public UInt16 usColorInfo;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = DetailedModeSize)]
            public byte[] CustomModeData;

            /// <summary>
            /// Passes the whole buffer to
            /// DriverInterface&lt;CUI_ESC_STANDARD_CUSTOM_MODE&gt;.GetStructure to get the standard
            /// layout; only the first 12 bytes belong to that layout.
            /// </summary>
            public CUI_ESC_STANDARD_CUSTOM_MODE GetStandardMode()
            {
                return DriverInterface<CUI_ESC_STANDARD_CUSTOM_MODE>.GetStructure(CustomModeData);
            }
            /// <summary>
            /// Zeroes all 23 bytes in place. Array.Clear throws when the buffer is still null, so
            /// an array must already be allocated.
            /// </summary>
            public void Clear()
            {
                Array.Clear(CustomModeData, 0, DetailedModeSize);
            }

            /// <summary>
            /// Allocates a 23-byte buffer if none exists, then overwrites only the first 12 bytes
            /// with the packed standard mode. Bytes 12 to 22 keep whatever they held, such as
            /// leftovers from an earlier detailed mode, unless Clear ran first. The write goes into
            /// the existing array, so struct copies that share it see the change.
            /// </summary>
            public void SetStandardMode(CUI_ESC_STANDARD_CUSTOM_MODE modeData)
            {
                CustomModeData = CustomModeData ?? new byte[DetailedModeSize];
                var modeDataBytes = DriverInterface<CUI_ESC_STANDARD_CUSTOM_MODE>.GetByteArray(modeData);
                Array.Copy(modeDataBytes, CustomModeData, StandardModeSize);
            }

            /// <summary>
            /// Gets the detailed layout from the buffer through
            /// DriverInterface&lt;CUI_ESC_DETAILED_CUSTOM_MODE&gt;.GetStructure; all 23 bytes
            /// belong to it.
            /// </summary>
            public CUI_ESC_DETAILED_CUSTOM_MODE GetDetailedMode()
            {
                return DriverInterface<CUI_ESC_DETAILED_CUSTOM_MODE>.GetStructure(CustomModeData); ;
            }
            /// <summary>
            /// Replaces the buffer reference with the array returned by GetByteArray instead of
            /// copying into the old one, so other copies of this struct keep the previous buffer.
            /// </summary>
            public void SetDetailedMode(CUI_ESC_DETAILED_CUSTOM_MODE modeData)
            {
                CustomModeData = DriverInterface<CUI_ESC_DETAILED_CUSTOM_MODE>.GetByteArray(modeData);
            }
        }

        /// <summary>
        /// With Pack = 1 the fields follow each other with no padding: ulDisplayID at 0,
        /// bForcedAddition at 4, eReturnValue at 5 and stCustomMode from 9.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_ADD_CUSTOM_MODE_ARGS
        {
            public Int32 ulDisplayID;
            public Byte bForcedAddition;
            public CUI_ESC_CUSTOMMODE_ERRORCODES eReturnValue;
            public CUI_ESC_CUSTOM_MODE stCustomMode;
        }

        /// <summary>
        /// A pair of signed 32-bit values, so each entry in the bezel arrays takes eight bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_BEZEL_VALUES
        {
            public Int32 lBezelX;
            public Int32 lBezelY;
        }

        /// <summary>
        /// Flag values can be combined: HORIZONTAL_COLLAGE with COLLAGE_MODE gives 5, and
        /// NON_COLLAGE is the empty set.
        /// </summary>
        [Flags]
        public enum CUI_ESC_COLLAGE_TYPE : uint
        {
            NON_COLLAGE = 0,
            HORIZONTAL_COLLAGE = 1,
            VERTICAL_COLLAGE = 2,
            COLLAGE_MODE = 4
        }

        /// <summary>
        /// A two-byte value followed by two 20-byte compensation blocks, 42 bytes with Pack = 1;
        /// CUI_ESC_MODE_INFO embeds it three times.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_COMPENSATION_ARGS
        {
            public UInt16 usCompensation;
            public CUI_ESC_CUSTOM_COMPENSATION_INFO CustomCompX;
            public CUI_ESC_CUSTOM_COMPENSATION_INFO CustomCompY;
        }

        /// <summary>
        /// A topology followed by eight inline rational entries, one for each CUI_ESC_MAX_VIEWS
        /// slot.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_CONVERT_RR_RATIONAL_ARGS
        {
            public CUI_ESC_TOPOLOGY stTopology;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CUI_ESC_MAX_VIEWS)]
            public CUI_ESC_RR_RATIONAL_INFO[] stRR_RationalInfo;
        }

        /// <summary>
        /// Type of the eReturnValue fields in the custom-mode argument structs; 0 is the no-error
        /// value and 1 to 8 are the error codes.
        /// </summary>
        public enum CUI_ESC_CUSTOMMODE_ERRORCODES : uint
        {
            CUI_ESC_CUSTOMMODE_NO_ERROR = 0,
            CUI_ESC_CUSTOMMODE_INVALID_PARAMETER = 1,
            CUI_ESC_CUSTOMMODE_STANDARD_CUSTOM_MODE_EXISTS = 2,
            CUI_ESC_CUSTOMMODE_DETAILED_CUSTOM_MODE_EXISTS = 3,
            CUI_ESC_CUSTOMMODE_NON_CUSTOM_MATCHING_MODE_EXISTS = 4,
            CUI_ESC_CUSTOMMODE_INSUFFICIENT_MEMORY = 5,
            CUI_ESC_CUSTOMMODE_UNSUPPORTED_REFRESH_RATE = 6,
            CUI_ESC_CUSTOMMODE_UNSUPPORTED_TIMING = 7,
            CUI_ESC_CUSTOMMODE_UNDEFINED_ERROR_CODE = 8
        }

        /// <summary>
        /// Five uint values, 20 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_CUSTOM_COMPENSATION_INFO
        {
            public uint ulMinCustomScaling;
            public uint ulMaxCustomScaling;
            public uint ulStep;
            public uint ulCurrentCustomScaling;
            public uint ulDefault;
        }

        /// <summary>
        /// Numbered from 1, so zero is not a named member; Set and Get convert to and from the
        /// model's enum by number.
        /// </summary>
        public enum CUI_ESC_CUSTOM_MODE_TIMING_STD : uint
        {
            CUI_ESC_GTF_STD = 1,
            CUI_ESC_CVT_STD = 2,
            CUI_ESC_CVT_RB_STD = 3,
            CUI_ESC_CEA_861_B = 4,
            CUI_ESC_CEA_861_D = 5
        }

        public enum CUI_ESC_CUSTOM_MODE_TYPE : uint
        {
            CUI_ESC_STANDARD_CUSTOM_MODE_TYPE = 1,
            CUI_ESC_DETAILED_CUSTOM_MODE_TYPE = 2,
            CUI_ESC_ANY_CUSTOM_MODE_TYPE = 3
        }

        /// <summary>
        /// int-based and numbered from 1; it is the type of
        /// CUI_ESC_SET_CUSTOM_SCALING_ARGS.eCustomScalingOpType.
        /// </summary>
        public enum CUI_ESC_CUSTOM_SCALING_OP_TYPE : int
        {
            CUI_ESC_CUSTOM_SCALING_ENABLE = 1,
            CUI_ESC_CUSTOM_SCALING_DISABLE = 2,
            CUI_ESC_CUSTOM_SCALING_APPLY = 3
        }

        /// <summary>
        /// Unlike the structs around it, this is a reference type with auto-properties and no
        /// layout attribute.
        /// </summary>
        public class LockDisplayData
        {
            public bool Supported { get; set; }
            public bool Enabled { get; set; }
            public bool Success { get; set; }
        }

        /// <summary>
        /// With Pack = 1, the four-byte flags are followed by the one-byte panel flag, so DispList
        /// starts at offset 5.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_DETECT_DEVICE_ARGS
        {
            public uint ulescDetectDeviceFlags;
            public Byte bInternalPortraitPanel; /**< True if internal panel is portrait. This member is valid only if detect all internal paths flag is set in 'ulescDetectDeviceFlags'.*/
            public CUI_ESC_DISPLAY_LIST DispList;
        }

        /// <summary>
        /// Holds up to 32 display UIDs inline next to the count field nDisplays, followed by a uint
        /// and a byte, all without padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_DISPLAY_LIST
        {
            public UInt32 nDisplays;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CUI_ESC_MAX_DISPLAYS)]
            public UInt32[] ulDisplayUID;
            public uint ulDeviceConfig;
            public Byte ucConnectorIndex;
        };

        /// <summary>
        /// Has no StructLayout attribute, so it takes the default sequential layout with natural
        /// alignment: two padding bytes follow usOperatingMode, which puts DisplayUID1 at offset 4
        /// when marshalled.
        /// </summary>
        public struct CUI_ESC_DISP_CFG
        {
            public UInt16 usOperatingMode;
            public UInt32 DisplayUID1;
            public UInt32 DisplayUID2;
            public UInt32 DisplayUID3;
            public UInt32 DisplayUID4;
        };

        /// <summary>
        /// eOperation selects get or set through CUI_ESC_ENABLE_DISABLE_COLLAGE_OP; bCollage is a
        /// single byte, so ulErr starts at offset 5.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_ENABLE_DISABLE_COLLAGE_ARGS
        {
            public CUI_ESC_ENABLE_DISABLE_COLLAGE_OP eOperation;
            public Byte bCollage;
            public EscapeError ulErr;
        }

        public enum CUI_ESC_ENABLE_DISABLE_COLLAGE_OP : uint
        {
            CUI_ESC_COLLAGE_GET    = 0,
            CUI_ESC_COLLAGE_SET    = 1
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_GET_CUSTOM_MODES_ARGS
        {
            public Int32 ulDisplayID;
            public uint ulNumberOfCustomModes;
            public CUI_ESC_CUSTOMMODE_ERRORCODES eReturnValue;
        }

        /// <summary>
        /// Sets no Pack, but two four-byte fields followed by a byte array need no padding; 128
        /// bytes matches the size of one EDID block.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_GET_EDID_ARGS
        {
            public Int32 ulDisplayUID;
            public UInt32 ulEdidBlockNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public Byte[] EdidData;
        }

        /// <summary>
        /// The inline arrays differ in length: six support bytes, seven UIDs and seven maximum
        /// bezel pairs, but six current and six next bezel pairs. With Pack = 1, ulCollageConfig
        /// starts at offset 7.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_GET_SET_BEZEL_ARGS
        {
            public Byte bBezelStatus;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public Byte[] bBezelSupport;
            public uint ulCollageConfig;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public uint[] ulDisplayUIDs;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public CUI_ESC_BEZEL_VALUES[] stMaxBezelValues;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public CUI_ESC_BEZEL_VALUES[] stBezelValues;
            public UInt32 ulNumBezelValues;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public CUI_ESC_BEZEL_VALUES[] stNextBezelValues;
        }

        /// <summary>
        /// Has no layout attribute; both fields are four bytes wide, so default alignment adds no
        /// padding.
        /// </summary>
        public struct CUI_ESC_GET_VALID_CONFIGS_ARGS
        {
            public COM_DEVICE_MODE ulSpecificConfig;
            public uint ulNumOfValidConfigs;
        }

        /// <summary>
        /// A four-byte operation enum followed by two single-byte flags, six bytes in total.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_LOCK_DISPLAY_CONFIG_ARGS
        {
            public CUI_ESC_LOCK_DISPLAY_CONFIG_OPERATION_TYPE eLockDisplayConfigOperation;
            public Byte bSupportLockDisplayConfig;
            public Byte bEnableLockDisplayConfig;
        }

        public enum CUI_ESC_LOCK_DISPLAY_CONFIG_OPERATION_TYPE : int
        {
            CUI_ESC_GET_LOCK_DISPLAY_CONFIG_OPERATION = 0,
            CUI_ESC_SET_LOCK_DISPLAY_CONFIG_OPERATION = 1,
        }

        /// <summary>
        /// Four UInt16 values, two four-byte enums and three 42-byte compensation blocks give 8 + 8
        /// + 126 = 142 bytes with Pack = 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_MODE_INFO
        {
            public UInt16 usSourceX;
            public UInt16 usSourceY;
            public UInt16 usColorBPP;
            public UInt16 usRefreshRate;
            public CUI_ESC_SCAN_LINE_ORDER eScanLineOrder;
            public CUI_ESC_PIXELFORMAT eSourcePixelFormat;
            public CUI_ESC_COMPENSATION_ARGS stCompensationCaps;
            public CUI_ESC_COMPENSATION_ARGS stCurrentCompensation;
            public CUI_ESC_COMPENSATION_ARGS stPreferredCompensation;
        }

        public enum CUI_ESC_MODE_INFO_TYPE : int
        {
            MODE_NOT_PINNED = 0,
            MODE_PINNED, //1
            MODE_LIST_NUM_ONLY_QUERIED, //2
            MODE_LIST_DETAILS_QUERIED, //3
            MODE_INFO_SCALING_QUERIED, //4
            MODE_INFO_ROTATION_QUERIED, //5
            MODE_INFO_PREF_CUI_MODE_QUERIED, //6
            MODE_INFO_UPDATE_NUM_MODES, //7
            MODE_INFO_UPDATE_DETAILS_MODES, //8
            MAX_MODE_INFO_TYPE //9
        }

        //! Path Info
        /*! A path defines the sequence of transformation that starts at a pipe and ends at a connector. A path
        can be exclusive or clone. The structure PATH_INFO describes a path and identifies the mode information for path.
        */
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_PATH_INFO
        {
            public UInt32 ulSourceId; /**<Logical Pipe index in UMD/OSUMD level (index to CUI shadow display configuration array)*/
            public UInt32 ulTargetId; /**<Logical Connector/Target index used in UMD/OSUMD level (index to CUI shadow display configuration array)*/
            /// <summary>
            /// eModeInfoType is a four-byte int enum; with the 142-byte stModeInfo, each path entry
            /// totals 154 bytes.
            /// </summary>
            public CUI_ESC_MODE_INFO_TYPE eModeInfoType;
            public CUI_ESC_MODE_INFO stModeInfo;
        }

        /// <summary>
        /// Values start at UNDEFINED = 0, so 0 degrees is 1, 90 is 2, 180 is 3 and 270 is 4; a
        /// rotation in degrees maps to degrees / 90 + 1.
        /// </summary>
        public enum CUI_ESC_PIPE_ORIENTATION : uint
        {
            CUI_ESC_PIPE_ORIENTATION_UNDEFINED = 0,
            CUI_ESC_PIPE_ORIENTATION_0,
            CUI_ESC_ORIENTATION_90,
            CUI_ESC_ORIENTATION_180,
            CUI_ESC_PIPE_ORIENTATION_270,
        }

        /// <summary>
        /// CUI_ESC_MAX_PIXELFORMAT (14) sits between formats 1 to 13 and the YUV formats 15 to 26,
        /// so a bound at 14 leaves out the YUV entries, while CUI_ESC_MAXALL_PIXELFORMAT (27)
        /// bounds the whole list.
        /// </summary>
        public enum CUI_ESC_PIXELFORMAT : uint
        {
            CUI_ESC_UNINITIALIZED = 0,
            CUI_ESC_8BPP_INDEXED = 1,
            CUI_ESC_B5G6R5X0 = 2,
            CUI_ESC_B8G8R8X8 = 3,
            CUI_ESC_B8G8R8A8 = 4,
            CUI_ESC_R8G8B8X8 = 5,
            CUI_ESC_R8G8B8A8 = 6,
            CUI_ESC_R10G10B10X2 = 7,
            CUI_ESC_R10G10B10A2 = 8,
            CUI_ESC_B10G10R10X2 = 9,
            CUI_ESC_B10G10R10A2 = 10,
            CUI_ESC_R10G10B10A2_XR_BIAS = 11,
            CUI_ESC_R16G16B16X16F = 12,
            CUI_ESC_R16G16B16A16F = 13,
            CUI_ESC_MAX_PIXELFORMAT = 14,
            CUI_ESC_NV12YUV420 = 15,
            CUI_ESC_YUV422 = 16,
            CUI_ESC_P010YUV420 = 17,
            CUI_ESC_P012YUV420 = 18,
            CUI_ESC_P016YUV420 = 19,
            CUI_ESC_YUV444_10 = 20,
            CUI_ESC_YUV422_10 = 21,
            CUI_ESC_YUV422_12 = 22,
            CUI_ESC_YUV422_16 = 23,
            CUI_ESC_YUV444_8 = 24,
            CUI_ESC_YUV444_12 = 25,
            CUI_ESC_YUV444_16 = 26,
            CUI_ESC_MAXALL_PIXELFORMAT = 27 
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_QUERY_CURRENT_CONFIG_ARGS
        {
            public CUI_ESC_TOPOLOGY stTopology;
            public EscapeError ulError;
        }

        /// <summary>
        /// Embeds a full topology and a 142-byte mode info ahead of the two uint fields, so those
        /// fields sit after both nested structs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_QUERY_MODE_TABLE_ARGS
        {
            public CUI_ESC_TOPOLOGY stCuiTopology;
            public CUI_ESC_MODE_INFO stOptimalMode;
            public uint ulNumOfModes;
            public uint ulError;
        }

        /// <summary>
        /// Two four-entry inline arrays, giving four target slots and four orientation slots; each
        /// orientation is a four-byte enum.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_ROTATION_INFO_FOR_KVM_ARGS
        {
            public UInt32 NumDisplays;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public UInt32[] TargetID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public CUI_ESC_PIPE_ORIENTATION[] Rotation;
        }

        /// <summary>
        /// Ten four-byte fields, 40 bytes; each numerator and denominator pair holds a rate as a
        /// fraction of two integers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_RR_RATIONAL_INFO
        {
            public UInt32 ulHActive;
            public UInt32 ulVActive;
            public UInt32 ulHSyncNumerator;
            public UInt32 ulHSyncDenominator;
            public UInt32 ulPixelRate;
            public UInt32 ulHTotal;
            public UInt32 ulVTotal;
            public CUI_ESC_SIGNAL_STANDARD eSignalStandard;
            public UInt32 ulVSyncNumerator;
            public UInt32 ulVSyncDenominator;
        }

        public enum CUI_ESC_SCAN_LINE_ORDER : uint
        {
            SCANORDER_UNKNOWN    = 0,
            PROGRESSIVE = 1,
            INTERLACED = 2,
        }

        /// <summary>
        /// A display UID, two scaling values and an int-based operation, 16 bytes with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_SET_CUSTOM_SCALING_ARGS
        {
            public Int32 ulDisplayUID;
            public uint ulCustomScalingX;
            public uint ulCustomScalingY;
            public CUI_ESC_CUSTOM_SCALING_OP_TYPE eCustomScalingOpType;
        }

        public enum CUI_ESC_SIGNAL_STANDARD : uint
        {
            CUI_ESC_SIGNAL_UNKNOWN = 0,
            CUI_ESC_VESA_DMT = 1,
            CUI_ESC_VESA_GTF = 2,
            CUI_ESC_VESA_CVT = 3
        }

        /// <summary>
        /// The path count, a four-byte flag enum and the one-byte bIgnoreUnsupportedModes come
        /// first, so with Pack = 1 the three inline 154-byte path entries start at offset 9.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_TOPOLOGY
        {
            public UInt32 ulNumOfPaths;
            public CUI_ESC_COLLAGE_TYPE eCollageConfig;
            public Byte bIgnoreUnsupportedModes;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CUI_ESC_MAX_PATHS)]
            public CUI_ESC_PATH_INFO[] stPathInfo;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        public struct CUI_ESC_VAL_ADV_CFG_MODE_ARGS
        {
            public CUI_ESC_VAL_ADV_CFG_MODE_OPERATION Operation;
            public CUI_ESC_TOPOLOGY stTopology;
            /// <summary>
            /// One error word for each path slot, matching the three entries of
            /// stTopology.stPathInfo, followed by an overall error word.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = CUI_ESC_MAX_PATHS)]
            public UInt32[] ulValidatePathError;
            public UInt32 ulError;
        }

        /// <summary>
        /// Numbered from 1: validate config is 1, validate mode 2, advise config 3 and advise mode
        /// 4.
        /// </summary>
        public enum CUI_ESC_VAL_ADV_CFG_MODE_OPERATION : uint
        {
            CUI_ESC_VALIDATE_CFG = 1,
            CUI_ESC_VALIDATE_MODE,
            CUI_ESC_ADVISE_CFG,
            CUI_ESC_ADVISE_MODE,
        }
    }
}

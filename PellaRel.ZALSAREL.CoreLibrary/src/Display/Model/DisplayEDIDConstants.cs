/*
 * Decoding code reads these tables by position or by code. All three arrays are filled once, when
 * the class is first used, from literal rows passed through the private Mode and VideoMode
 * helpers, and nothing here changes them afterwards. Being static readonly fixes only the array
 * references: callers can still overwrite an entry in place, and every later lookup would then see
 * that change. EDID_MODES holds plain EDID_MODE entries, while the two video-code tables wrap each
 * mode in an EDIDVIDEOMODE with its code and pixel-repetition mask.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    /// <summary>
    /// Mode tables DisplayEDID decodes an EDID with: the established timings of the base block
    /// (VESA E-EDID), the video identification codes of a CEA-861 extension and the HDMI 4K codes
    /// of the HDMI vendor-specific data block.
    /// </summary>
    public static class DisplayEDIDConstants
    {
        /// <summary>
        /// A mode; InterlacedFlag is 1 for an interlaced mode, whose Height is the frame height.
        /// </summary>
        public struct EDID_MODE
        {
            /// <summary>
            /// Pixels across, held as a short, so at most 32767; the widest entry here is 4096, in
            /// codes 98 to 102 and HDMI code 4.
            /// </summary>
            public short Width;
            /// <summary>
            /// Code 5, for example, is 1920 x 1080 with flag 1, so 1080 is the whole frame and each
            /// field carries 540 lines.
            /// </summary>
            public short Height;
            /// <summary>
            /// Whole hertz only; the tables use rates from 24 up to 240, the latter for codes 56 to
            /// 59.
            /// </summary>
            public short RefreshRate;
            /// <summary>
            /// Every entry uses 0 or 1. Codes 20 and 31 are both 1920 x 1080 at 50 and differ only
            /// here, so matching a mode needs this flag as well as size and rate.
            /// </summary>
            public short InterlacedFlag;
        }

        /// <summary>
        /// A video code's mode. prMask tells which pixel repetitions the code allows, as
        /// DisplayEDID reads it: 0x1 none (the table width only), 0x2 twice (half the width
        /// only), 0xC none or twice, 0x8 none, twice or four times.
        /// </summary>
        public struct EDIDVIDEOMODE
        {
            /// <summary>
            /// The code number, always equal to the entry's position plus one in both video-code
            /// tables. Several codes share identical timing and mask, such as 2 and 3 or 93 and
            /// 103, so this field is the only thing that tells their entries apart.
            /// </summary>
            public uint indexTable;
            /// <summary>
            /// Built by Mode from VideoMode's own arguments; each code has one stored timing,
            /// whatever pixel repetitions its mask allows.
            /// </summary>
            public EDID_MODE TimingInfo;
            /// <summary>
            /// Masks follow the width: 0x2 appears only on 1440-wide codes such as 6 to 9, 0xC only
            /// on the 1440-wide progressive codes 14, 15, 29 and 30, and 0x8 only on 2880-wide
            /// codes. Every other entry, all of the HDMI 4K table included, is 0x1. Read as the
            /// summary describes, code 10 (2880 wide, 0x8) gives widths of 2880, 1440 or 720.
            /// </summary>
            public uint prMask;
        }

        /// <summary>
        /// Established timings in bit order: byte 35 bit 7 first, byte 37 bit 7 last.
        /// </summary>
        public static readonly EDID_MODE[] EDID_MODES =
        {
            Mode(720, 400, 70, 0),
            Mode(720, 400, 88, 0),
            Mode(640, 480, 60, 0),
            Mode(640, 480, 67, 0),
            Mode(640, 480, 72, 0),
            Mode(640, 480, 75, 0),
            Mode(800, 600, 56, 0),
            Mode(800, 600, 60, 0),
            Mode(800, 600, 72, 0),
            Mode(800, 600, 75, 0),
            Mode(832, 624, 75, 0),
            Mode(1024, 768, 87, 1),
            Mode(1024, 768, 60, 0),
            Mode(1024, 768, 70, 0),
            Mode(1024, 768, 75, 0),
            Mode(1280, 1024, 75, 0),
            Mode(1152, 870, 75, 0),
        };

        /// <summary>
        /// CEA-861 video identification codes 1 to 107; entry n - 1 holds code n.
        /// </summary>
        public static readonly EDIDVIDEOMODE[] EDIDVIDEOMODES =
        {
            VideoMode(1, 640, 480, 60, 0, 0x1),
            VideoMode(2, 720, 480, 60, 0, 0x1),
            VideoMode(3, 720, 480, 60, 0, 0x1),
            VideoMode(4, 1280, 720, 60, 0, 0x1),
            VideoMode(5, 1920, 1080, 60, 1, 0x1),
            VideoMode(6, 1440, 480, 60, 1, 0x2),
            VideoMode(7, 1440, 480, 60, 1, 0x2),
            VideoMode(8, 1440, 240, 60, 0, 0x2),
            VideoMode(9, 1440, 240, 60, 0, 0x2),
            VideoMode(10, 2880, 480, 60, 1, 0x8),
            VideoMode(11, 2880, 480, 60, 1, 0x8),
            VideoMode(12, 2880, 240, 60, 0, 0x8),
            VideoMode(13, 2880, 240, 60, 0, 0x8),
            VideoMode(14, 1440, 480, 60, 0, 0xC),
            VideoMode(15, 1440, 480, 60, 0, 0xC),
            VideoMode(16, 1920, 1080, 60, 0, 0x1),
            VideoMode(17, 720, 576, 50, 0, 0x1),
            VideoMode(18, 720, 576, 50, 0, 0x1),
            VideoMode(19, 1280, 720, 50, 0, 0x1),
            VideoMode(20, 1920, 1080, 50, 1, 0x1),
            VideoMode(21, 1440, 576, 50, 1, 0x2),
            VideoMode(22, 1440, 576, 50, 1, 0x2),
            VideoMode(23, 1440, 288, 50, 0, 0x2),
            VideoMode(24, 1440, 288, 50, 0, 0x2),
            VideoMode(25, 2880, 576, 50, 1, 0x8),
            VideoMode(26, 2880, 576, 50, 1, 0x8),
            VideoMode(27, 2880, 288, 50, 0, 0x8),
            VideoMode(28, 2880, 288, 50, 0, 0x8),
            VideoMode(29, 1440, 576, 50, 0, 0xC),
            VideoMode(30, 1440, 576, 50, 0, 0xC),
            VideoMode(31, 1920, 1080, 50, 0, 0x1),
            VideoMode(32, 1920, 1080, 24, 0, 0x1),
            VideoMode(33, 1920, 1080, 25, 0, 0x1),
            VideoMode(34, 1920, 1080, 30, 0, 0x1),
            VideoMode(35, 2880, 480, 60, 0, 0x8),
            VideoMode(36, 2880, 480, 60, 0, 0x8),
            VideoMode(37, 2880, 576, 50, 0, 0x8),
            VideoMode(38, 2880, 576, 50, 0, 0x8),
            VideoMode(39, 1920, 1080, 50, 1, 0x1),
            VideoMode(40, 1920, 1080, 100, 1, 0x1),
            VideoMode(41, 1280, 720, 100, 0, 0x1),
            VideoMode(42, 720, 576, 100, 0, 0x1),
            VideoMode(43, 720, 576, 100, 0, 0x1),
            VideoMode(44, 1440, 576, 100, 1, 0x2),
            VideoMode(45, 1440, 576, 100, 1, 0x2),
            VideoMode(46, 1920, 1080, 120, 1, 0x1),
            VideoMode(47, 1280, 720, 120, 0, 0x1),
            VideoMode(48, 720, 480, 120, 0, 0x1),
            VideoMode(49, 720, 480, 120, 0, 0x1),
            VideoMode(50, 1440, 480, 120, 1, 0x2),
            VideoMode(51, 1440, 480, 120, 1, 0x2),
            VideoMode(52, 720, 576, 200, 0, 0x1),
            VideoMode(53, 720, 576, 200, 0, 0x1),
            VideoMode(54, 1440, 576, 200, 1, 0x2),
            VideoMode(55, 1440, 576, 200, 1, 0x2),
            VideoMode(56, 720, 480, 240, 0, 0x1),
            VideoMode(57, 720, 480, 240, 0, 0x1),
            VideoMode(58, 1440, 480, 240, 1, 0x2),
            VideoMode(59, 1440, 480, 240, 1, 0x2),
            VideoMode(60, 1280, 720, 24, 0, 0x1),
            VideoMode(61, 1280, 720, 25, 0, 0x1),
            VideoMode(62, 1280, 720, 30, 0, 0x1),
            VideoMode(63, 1920, 1080, 120, 0, 0x1),
            VideoMode(64, 1920, 1080, 100, 0, 0x1),
            VideoMode(65, 1280, 720, 24, 0, 0x1),
            VideoMode(66, 1280, 720, 25, 0, 0x1),
            VideoMode(67, 1280, 720, 30, 0, 0x1),
            VideoMode(68, 1280, 720, 50, 0, 0x1),
            VideoMode(69, 1280, 720, 60, 0, 0x1),
            VideoMode(70, 1280, 720, 100, 0, 0x1),
            VideoMode(71, 1280, 720, 120, 0, 0x1),
            VideoMode(72, 1920, 1080, 24, 0, 0x1),
            VideoMode(73, 1920, 1080, 25, 0, 0x1),
            VideoMode(74, 1920, 1080, 30, 0, 0x1),
            VideoMode(75, 1920, 1080, 50, 0, 0x1),
            VideoMode(76, 1920, 1080, 60, 0, 0x1),
            VideoMode(77, 1920, 1080, 100, 0, 0x1),
            VideoMode(78, 1920, 1080, 120, 0, 0x1),
            VideoMode(79, 1680, 720, 24, 0, 0x1),
            VideoMode(80, 1680, 720, 25, 0, 0x1),
            VideoMode(81, 1680, 720, 30, 0, 0x1),
            VideoMode(82, 1680, 720, 50, 0, 0x1),
            VideoMode(83, 1680, 720, 60, 0, 0x1),
            VideoMode(84, 1680, 720, 100, 0, 0x1),
            VideoMode(85, 1680, 720, 120, 0, 0x1),
            VideoMode(86, 2560, 1080, 24, 0, 0x1),
            VideoMode(87, 2560, 1080, 25, 0, 0x1),
            VideoMode(88, 2560, 1080, 30, 0, 0x1),
            VideoMode(89, 2560, 1080, 50, 0, 0x1),
            VideoMode(90, 2560, 1080, 60, 0, 0x1),
            VideoMode(91, 2560, 1080, 100, 0, 0x1),
            VideoMode(92, 2560, 1080, 120, 0, 0x1),
            VideoMode(93, 3840, 2160, 24, 0, 0x1),
            VideoMode(94, 3840, 2160, 25, 0, 0x1),
            VideoMode(95, 3840, 2160, 30, 0, 0x1),
            VideoMode(96, 3840, 2160, 50, 0, 0x1),
            VideoMode(97, 3840, 2160, 60, 0, 0x1),
            VideoMode(98, 4096, 2160, 24, 0, 0x1),
            VideoMode(99, 4096, 2160, 25, 0, 0x1),
            VideoMode(100, 4096, 2160, 30, 0, 0x1),
            VideoMode(101, 4096, 2160, 50, 0, 0x1),
            VideoMode(102, 4096, 2160, 60, 0, 0x1),
            VideoMode(103, 3840, 2160, 24, 0, 0x1),
            VideoMode(104, 3840, 2160, 25, 0, 0x1),
            VideoMode(105, 3840, 2160, 30, 0, 0x1),
            VideoMode(106, 3840, 2160, 50, 0, 0x1),
            VideoMode(107, 3840, 2160, 60, 0, 0x1),
        };

        /// <summary>
        /// HDMI video codes 1 to 4 of the HDMI vendor-specific data block.
        /// </summary>
        public static readonly EDIDVIDEOMODE[] EDIDV1VideoModes4K =
        {
            VideoMode(1, 3840, 2160, 30, 0, 0x1),
            VideoMode(2, 3840, 2160, 25, 0, 0x1),
            VideoMode(3, 3840, 2160, 24, 0, 0x1),
            VideoMode(4, 4096, 2160, 24, 0, 0x1),
        };

        /// <summary>
        /// The parameters are shorts, so each table literal must be a constant that fits in 16
        /// bits. C# converts such int constants implicitly, and a value such as 40000 would stop
        /// the tables from compiling.
        /// </summary>
        private static EDID_MODE Mode(short width, short height, short refreshRate, short interlacedFlag)
        {
            return new EDID_MODE { Width = width, Height = height, RefreshRate = refreshRate, InterlacedFlag = interlacedFlag };
        }

        /// <summary>
        /// The code is stored as passed and never checked against the entry's place, so keeping
        /// entry n - 1 at code n depends only on the order the rows are written in.
        /// </summary>
        private static EDIDVIDEOMODE VideoMode(uint code, short width, short height, short refreshRate, short interlacedFlag, uint prMask)
        {
            // Goes through Mode, so the same 16-bit limit holds for the timing, while code and
            // prMask stay unsigned 32-bit values copied unchanged.
            return new EDIDVIDEOMODE { indexTable = code, TimingInfo = Mode(width, height, refreshRate, interlacedFlag), prMask = prMask };
        }
    }
}

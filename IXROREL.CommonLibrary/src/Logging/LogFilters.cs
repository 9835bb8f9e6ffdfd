using System;

namespace IXROREL.CommonLibrary.Logging
{
    /// <summary>
    /// Log filters are used to log only a specific module, such as Display. There are Primary and Component filters.
    /// Primary Filters are mutually exclusive - only one primary filter can be in effect at a time
    /// Component Filters can be ORed with other component filters, since they are exclusive and unique.
    /// </summary>
    [Flags]
    public enum LogFilters : uint
    {
        None = 0x0000U, //0000 0000
        /// <summary>
        /// All 32 bits set.
        /// </summary>
        InternalAll = 0xffffffffU, //ffff ffff
        ErrorsAndStartup = 0x0001U, //0000 0001
        EntryExit = 0x0002U, //0000 0010
        Variables = 0x0004U, //0000 0100

        //SubFilters for Home
        Home = 0x00000008U, //0000 0000 0000 0000 0000 0000 0000 1000
        Programs = 0x00000010U, //0000 0000 0000 0000 0000 0000 0001 0000
        Capture = 0x00000020U, //0000 0000 0000 0000 0000 0000 0010 0000

        //SubFilters for System
        DisplayGeneral = 0x0000040U, //0000 0000 0000 0000 0000 0000 0100 0000
        DisplayColor = 0x00000080U, //0000 0000 0000 0000 0000 0000 1000 0000
        DisplayInfo = 0x00000100U, //0000 0000 0000 0000 0000 0001 0000 0000
        Video = 0x00000200U, //0000 0000 0000 0000 0000 0010 0000 0000
        HotKeys = 0x00000400U, //0000 0000 0000 0000 0000 0100 0000 0000
        GPU = 0x00000800U, //0000 0000 0000 0000 0000 1000 0000 0000
        Hardware = 0x00001000U, //0000 0000 0000 0000 0001 0000 0000 0000
        Power = 0x00002000U, //0000 0000 0000 0000 0010 0000 0000 0000
        Resources = 0x00004000U, //0000 0000 0000 0000 0100 0000 0000 0000

        //Sub-filters for Support
        Diagnostic = 0x00008000U, //0000 0000 0000 0000 1000 0000 0000 0000
        License = 0x00010000U, //0000 0000 0000 0001 0000 0000 0000 0000

        //Sub-filters for Preferences
        Preferences = 0x00020000U, //0000 0000 0000 0010 0000 0000 0000 0000
        GlobalPreferences = 0x00040000U,

        //Sub-filter for messages meant for the log file only
        File = 0x00080000U,

        //Groupings for Primary-level filters
        AllHome = Home | Programs | Capture,
        AllDisplay = DisplayGeneral | DisplayInfo | DisplayColor,
        AllSystem = HotKeys | GPU | Hardware | Power,
        /// <summary>
        /// Bits 14-16 are 0x4000 | 0x8000 | 0x10000 = 0x1C000, the same as Resources | Diagnostic |
        /// License.
        /// </summary>
        AllSupport = (uint)1 << 14 | (uint)1 << 15 | (uint)1 << 16, // Resources , Diagnostic , License,
        /// <summary>
        /// Bits 17-18 are 0x20000 | 0x40000 = 0x60000.
        /// </summary>
        AllPreferences = (uint)1 << 17 | (uint)1 << 18, // Preferences , GlobalPreferences 

        //Final primary filter includes all
        AllComponents = InternalAll - None - (EntryExit | Variables),

        ExtendedDebug = EntryExit | Variables,

        //Component filters for any other views can be ORed if added
    }
}

/*
 * Defines bit flags that choose which logging categories are active; each category owns one bit,
 * and the group values further down OR those bits together so that one value turns on a whole
 * area.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Logging
{
    ///<inheritdoc/>
    [Flags]
    public enum LogFilters : uint
    {
#pragma warning disable 1591
        None = 0,
        /// <summary>
        /// Sets all 32 bits, so it matches every category.
        /// </summary>
        InternalAll = 0xffffffff,

        /// <summary>
        /// Errors Start - Shutdown
        /// </summary>
        ErrorsAndStartup = 0x00000001,
        /// <summary>
        /// Enter - Exit
        /// </summary>
        EntryExit = 0x00000002,
        Variables = 0x00000004,
        Home = 0x00000008,
        Programs = 0x00000010,
        Capture = 0x00000020,
        DisplayGeneral = 0x00000040,
        DisplayColor = 0x00000080,
        DisplayInfo = 0x00000100,
        Video = 0x00000200,
        HotKeys = 0x00000400,
        GPU = 0x00000800,
        Hardware = 0x00001000,
        Power = 0x00002000,
        Resources = 0x00004000,
        Diagnostic = 0x00008000,
        License = 0x00010000,
        Preferences = 0x00020000,
        GlobalPreferences = 0x00040000,
        /* LOGGING COMPONENTS */

        AllHome = Home | Programs | Capture,
        AllDisplay = DisplayGeneral | DisplayColor | DisplayInfo,
        AllSystem = HotKeys | GPU | Hardware | Power,
        AllSupport = Resources | Diagnostic | License,
        AllPreferences = Preferences | GlobalPreferences,
        /// <summary>
        /// XOR with all 32 bits clears only the EntryExit and Variables bits: 0xffffffff ^
        /// 0x00000006 = 0xfffffff9, which also keeps the bits that no category uses.
        /// </summary>
        AllComponents = InternalAll ^ (EntryExit | Variables),
        ExtendedDebug = EntryExit | Variables
#pragma warning restore 1591
    }
}

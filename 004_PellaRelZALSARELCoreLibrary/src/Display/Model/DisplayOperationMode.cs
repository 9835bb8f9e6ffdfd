/*
 * Bit flags describing how a display is used; each mode takes its own bit, so modes can be
 * combined, and Unknown is zero.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [Flags]
    public enum DisplayOperationMode : int
    {
        Unknown = 0x00,
        Single = 0x01,
        Clone = 0x02,
        Extended = 0x04,
        CollageVertically = 0x08,
        CollageHorizontally = 0x10,
        /// <summary>
        /// An inactive display.
        /// </summary>
        Disabled = 0x20,
    }
}

/*
 * Connector technology codes stored as uint, counting from Hd15 at zero. Other and ForceUint32
 * share the all-ones value, so they compare equal. Internal sets only the top bit.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [Flags]
    public enum DCVideoOutputTechnology : uint
    {
        Other = 0xFFFFFFFF,
        Hd15 = 0,
        Svideo = 1,
        CompositeVideo = 2,
        ComponentVideo = 3,
        Dvi = 4,
        Hdmi = 5,
        Lvds = 6,
        DJpn = 8,
        Sdi = 9,
        DisplayportExternal = 10,
        DisplayportEmbedded = 11,
        UdiExternal = 12,
        UdiEmbedded = 13,
        Sdtvdongle = 14,
        Miracast = 15,
        Indirect_Wired = 16,
        Indirect_Virtual = 17,
        Internal = 0x80000000,
        ForceUint32 = 0xFFFFFFFF
    }
}

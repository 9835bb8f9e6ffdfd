/*
 * Content-type bit flags with one bit each, from Graphics at 1 to Enable at 16; Disable is zero.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [Flags]
    public enum ITContent : int
    {
        Disable = 0,
        Graphics = 1 << 0,
        Photo = 1 << 1,
        Cinema = 1 << 2,
        Game = 1 << 3,
        Enable = 1 << 4
    }
}

/*
 * Serializable record of bezel sizes for the top, bottom, right and left edges.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [Serializable()]
    public struct CollageBezelInfo
    {
        public int TopBezelSize;
        public int BottomBezelSize;
        public int RightBezelSize;
        public int LeftBezelSize;
    }
}

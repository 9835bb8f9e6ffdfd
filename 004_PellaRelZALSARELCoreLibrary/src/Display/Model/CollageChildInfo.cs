/*
 * Serializable record that places one child at horizontal and vertical tile indices, together with
 * its bezel sizes.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [Serializable()]
    public struct CollageChildInfo
    {
        public int ChildId;
        public int HTileLocation;
        public int VTileLocation;
        public CollageBezelInfo BezelInfo;
    };
}

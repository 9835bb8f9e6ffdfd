/*
 * Describes one collage tile: its target, its horizontal and vertical tile indices, a position
 * point and its bezel sizes.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Collage
{
    public struct CollageTileInfo
    { 
        public int TargetID;
        public int HTileLocation;
        public int VTileLocation;
        public POINTL Position;
        public CollageBezelInfo Gen11BezelInfo;
    }
}

/*
 * Whole collage layout for one adapter: tile counts on each axis, per-tile details, a byte-sized
 * bezel flag and an array of bezel values.
 */
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Collage
{
    public struct CollageTopology
    { 
        public LUID adapterId;
        public int TotalNumberOfHTiles;
        public int TotalNumberOfVTiles;
        public CollageTileInfo[] CollageChildInfo;
        public byte bBezelEnabled;
        public Gen9BezelValues[] BezelValues;
    }
}

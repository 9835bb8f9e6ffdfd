/*
 * Ties a display ID to a mode ID and its current mode.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct PinnedDisplay
    {
        public int displayID;
        public uint modeID;
        public DisplayMode CurrentMode;
    }
}

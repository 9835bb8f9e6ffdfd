/*
 * Array of custom modes for one target, with a separate numModes count.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct GCPCustomMode
    {
        public uint numModes;
        public int targetID;
        public EscapeCustomMode[] drvCustomModes;
    }
}

/*
 * Resolution-only custom mode holding width and height as 16-bit values.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct StandardCustomModeN
    {
        public ushort usXRes;
        public ushort usYRes;
    }
}

/*
 * Holds a source mode's width and height as unsigned integers.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Collage
{
    public struct ColloageSourceMode
    {
        public uint Width;
        public uint Height;
    }
}

/*
 * Holds four signed bezel measurements: current X and Y, and their maxima.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Collage
{    
    public struct Gen9BezelValues
    {
        public int lBezelX;
        public int lBezelY;
        public int lMaxBezelX;
        public int lMaxBezelY;
    }
}

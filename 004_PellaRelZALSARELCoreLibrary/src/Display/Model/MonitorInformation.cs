/*
 * Current monitor state: name, resolution, color depth, orientation, frequency and a string
 * describing the graphics mode.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct MonitorInformation
    {
        public string monitorName;
        public int Width;
        public int Height;
        public int BitsPerPixel;
        public DMOrientation Orientation;
        public int Frequency;
        public string CurrentGraphicsMode;
    }
}

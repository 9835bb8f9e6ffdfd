/*
 * Holds four bezel edge values and their maxima in a mutable struct, with numbered properties that
 * read and write the left and top fields.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Collage
{
    public struct BezelStatus
    {
        public byte bBezelStatus;
        public byte bUsesMax;
        public int bezelLeft, bezelTop, bezelRight, bezelBottom;
        public int bezelLeftMax, bezelTopMax, bezelRightMax, bezelBottomMax;

        /// <summary>
        /// Value 0 maps to left and value 1 to top, so a write through either name changes the same
        /// field.
        /// </summary>
        public int bezelValue0 { get => bezelLeft; set => bezelLeft=value; }
        public int bezelValue0Max { get => bezelLeftMax; set => bezelLeftMax=value; }
        public int bezelValue1 { get => bezelTop; set => bezelTop=value; }
        public int bezelValue1Max { get => bezelTopMax; set => bezelTopMax = value; }
    }
}

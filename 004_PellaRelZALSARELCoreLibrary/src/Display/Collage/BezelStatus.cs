/*
 * Holds bezel sizes for the four edges, a maximum for each edge and two byte flags. The
 * bezelValue0 and bezelValue1 properties are aliases that read and write the left and top fields
 * and their maximums.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Collage
{
    public struct BezelStatus
    {
        public byte bBezelStatus;
        public byte bUsesMax;
        public int bezelLeft;
        public int bezelTop;
        public int bezelRight;
        public int bezelBottom;
        public int bezelLeftMax;
        public int bezelTopMax;
        public int bezelRightMax;
        public int bezelBottomMax;

        /// <summary>
        /// This is a struct, so setting a value through these properties on a copied BezelStatus
        /// changes only that copy.
        /// </summary>
        public int bezelValue0
        {
            get { return bezelLeft; }
            set { bezelLeft = value; }
        }
        public int bezelValue0Max
        {
            get { return bezelLeftMax; }
            set { bezelLeftMax = value; }
        }
        public int bezelValue1
        {
            get { return bezelTop; }
            set { bezelTop = value; }
        }
        public int bezelValue1Max
        {
            get { return bezelTopMax; }
            set { bezelTopMax = value; }
        }
    }

}

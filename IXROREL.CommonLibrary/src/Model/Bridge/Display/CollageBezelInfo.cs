namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    /// <summary>
    /// Collage Bezel settings structure to hold information about bezel type and values
    /// </summary>
    [System.Serializable]
    public struct CollageBezelInfo
    {
        /// <summary>
        /// Four independent int sizes; the struct has no unit or range checks.
        /// </summary>
        public int TopBezelSize;
        public int BottomBezelSize;
        public int RightBezelSize;
        public int LeftBezelSize;
    }
}

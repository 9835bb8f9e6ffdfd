namespace IXROREL.CommonLibrary.Model.Bridge.Display
{
    /// <summary>
    /// Info with child monitor ID and bezel information
    /// </summary>
    [System.Serializable]
    public struct CollageChildInfo
    {
        /// <summary>
        /// A value type, so it is copied on assignment, including its nested BezelInfo.
        /// </summary>
        public int ChildId;

        public int HTileLocation;

        public int VTileLocation;

        public CollageBezelInfo BezelInfo;
    }
}

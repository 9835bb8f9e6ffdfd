namespace IXROREL.CommonLibrary.Model.Display
{
    /// <summary>
    /// Adaptive Sync Refresh Rate information
    /// </summary>
    public struct AdaptiveSync
    {
        /// <summary>
        /// Max Refresh Rate
        /// </summary>
        public uint MaxRefreshRate;

        /// <summary>
        /// Min Refresh Rate
        /// </summary>
        public uint MinRefreshRate;

        /// <summary>
        /// Is Adaptive Sync Enabled
        /// </summary>
        public bool VRREnable;

        /// <summary>
        /// Adaptive Sync default state with boot
        /// </summary>
        public bool VRRDefault;

        /// <summary>
        /// Is Adaptive Sync Supported
        /// </summary>
        public bool Supported;

        /// <summary>
        /// Is High FPS on Adaptive Sync enabled
        /// </summary>
        public bool VRRHighFPSEnabled;

        /// <summary>
        /// Is Low FPS on Adaptive sync enabled
        /// </summary>
        public bool VRRHLowFPSEnabled;
    }
}

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model
{
    /// <summary>
    /// Identifiers the SDK uses to select each Display SDK operation. They are matched as exact
    /// strings, so a changed character selects a different or unknown operation rather than failing
    /// at compile time.
    /// </summary>
    public static class DisplayGuids
    {
        /// <summary>
        /// Get EDID data for a display
        /// </summary>
        public const string GUID_GET_DISPLAY_EDID = "e74e2a4d-65bb-4619-b61c-1ad417248028";

        /// <summary>
        /// Get all display adapters and its attributes for a display
        /// </summary>
        public const string GUID_GET_ALL_DISPLAY_ADAPTERS = "69e1a7f2-2d29-4c62-85d7-6b1c4200022e";

        /// <summary>
        /// Get Display Color YCBCR-H-S
        /// </summary>
        public const string GUID_GET_ALL_DISPLAYCOLOR_YCBCR_H_S = "6463195a-47c7-4112-be9d-759e24871b92";

        /// <summary>
        /// Get All Display Sharpness
        /// </summary>
        public const string GUID_GET_ALL_DISPLAY_SHARPNESS = "79683416-e8b3-483f-a755-aca79ea31fba";

        /// <summary>
        /// Set Display color Hue and Saturation values
        /// </summary>
        public const string GUID_SET_DISPLAYCOLOR_HUE_SATURATION = "5d836616-e1a5-45aa-8732-be3521b6944e";

        /// <summary>
        /// Set Display color YCbCr values
        /// </summary>
        public const string GUID_SET_DISPLAYCOLOR_YCBCR = "658494d8-38d5-4657-941a-fe2fc4069ddd";

        /// <summary>
        /// Set All display sharpness
        /// </summary>
        public const string GUID_SET_DISPLAY_SHARPNESS = "c990894c-3dd3-49f2-ab62-43ddce17f56a";
    }
}

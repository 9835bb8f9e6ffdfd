/*
 * Holds one application's 3D settings as plain settable properties and turns them into either
 * binary layout on demand. Each read of Interface or NewInterface builds a fresh struct from the
 * current property values, so editing the returned struct never changes this object, and setting a
 * property after a read leaves that earlier struct as it was.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.D3D.Model
{
    /// <summary>
    /// The 3D settings of one application, and their binary registry layouts.
    /// </summary>
    public class D3DApplicationSettingsManager
    {
        public string strApplicationName { get; set; }
        public D3D_ANISOTROPIC_FILTERING AnisotropicFilteringValue { get; set; }
        public D3D_VERTICAL_SYNC VerticalSyncValue { get; set; }
        public D3D_MSAA MSAAValue { get; set; }
        public D3D_CMAA CMAAValue { get; set; }
        public TEXTUREFILTER TextureFilterMode { get; set; }
        /// <summary>
        /// Only NewInterface carries ISF and ISFSharpenAmount; Interface drops both, matching its
        /// layout for drivers without image sharpening.
        /// </summary>
        public SHARPENSTATE ISF { get; set; }
        public uint ISFSharpenAmount { get; set; }

        /// <summary>
        /// The layout without image sharpening.
        /// </summary>
        public D3DApplicationSettings Interface => new D3DApplicationSettings
        {
            ApplicationName = strApplicationName,
            AnisotropicFiltering = AnisotropicFilteringValue,
            VerticalSync = VerticalSyncValue,
            MSAA = MSAAValue,
            CMAA = CMAAValue,
            TextureFilter = TextureFilterMode,
        };

        /// <summary>
        /// The layout with image sharpening.
        /// </summary>
        public D3DApplicationNewSettings NewInterface => new D3DApplicationNewSettings
        {
            ApplicationName = strApplicationName,
            AnisotropicFiltering = AnisotropicFilteringValue,
            VerticalSync = VerticalSyncValue,
            MSAA = MSAAValue,
            CMAA = CMAAValue,
            TextureFilter = TextureFilterMode,
            ISF = ISF,
            ISFSharpenAmount = ISFSharpenAmount,
        };
    }
}

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.Model
{
    /// <summary>
    /// Default values of a game profile, in the form a caller edits and sends back as a profile.
    /// </summary>
    public class DefaultSettingModel
    {
        public int AnisotropicFiltering { get; set; }
        public AnisotropicFilterLevel AnisotropicFilteringLevel { get; set; }
        public int VerticalSync { get; set; }
        public int AntiAliasing { get; set; }
        public AntiAliasingTypes AntiAliasingType { get; set; }
        public int AntiAliasingSamplingLevel { get; set; }
        public int AdaptiveTessellation { get; set; }
        public int TextureFiltering { get; set; }
        public TextureFilterMode TextureFilteringMode { get; set; }
        public int FramePacing { get; set; }
        public SharpeningFilterMode ImageSharpeningMode { get; set; }
        public int ImageSharpeningLevel { get; set; }
    }
}

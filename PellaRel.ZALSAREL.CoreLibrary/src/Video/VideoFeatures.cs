using PellaRel.ZALSAREL.CoreLibrary.Video.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.Video
{
    /// <summary>
    /// Which video processing features the adapter supports, and the chosen input range.
    /// </summary>
    public class VideoFeatures
    {
        public bool ProcampSupported { get; set; }
        public bool TCCSupported { get; set; }
        public bool SharpnessSupported { get; set; }
        public bool STESupported { get; set; }
        public bool NoiseReductionSupported { get; set; }
        public bool ACESupported { get; set; }
        public bool FMDSupported { get; set; }
        public VideoInputRangeEnum InputRangeValue { get; set; }
    }
}

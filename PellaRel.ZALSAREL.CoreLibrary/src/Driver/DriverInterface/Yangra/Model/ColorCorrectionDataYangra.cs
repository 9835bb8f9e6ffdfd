namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    /// <summary>
    /// BT.709 conversions between RGB and YCbCr (Kr 0.2126, Kb 0.0722), for a column vector
    /// multiplied from the left. The two matrices are each other's inverse.
    /// </summary>
    public static class ColorCorrectionDataYangra
    {
        /// <summary>
        /// Y = 0.2126 R + 0.7152 G + 0.0722 B; Cb = (B - Y) / 1.8556; Cr = (R - Y) / 1.5748.
        /// </summary>
        public static readonly float[,] RGB_To_YUV_709 = new float[,] {
            { 0.2126f, 0.7152f, 0.0722f },
            { -0.1146f, -0.3854f, 0.5f },
            { 0.5f, -0.4542f, -0.0458f }
        };

        /// <summary>
        /// R = Y + 1.5748 Cr; G = Y - 0.1873 Cb - 0.4681 Cr; B = Y + 1.8556 Cb.
        /// </summary>
        public static readonly float[,] YUV_To_RGB_709 = new float[,] {
            { 1, 0.000000f, 1.5748f },
            { 1, -0.187300f, -0.4681f },
            { 1, 1.855600f, 0 }
        };
    }
}

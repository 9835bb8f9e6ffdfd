/*
 * Builds driver escape requests for display color control and sends each one with
 * DriverInterface<T>.InvokeDriverEscape on AdapterID, using a header from GetDisplayHeader. The
 * requests cover hue/saturation CSC, wide and narrow gamut CSC, gamut LUT, color space, gamma and
 * bezel arguments. Each Get/Set helper stamps the matrix or operation type onto the caller's
 * struct before the call, and the display-level wrappers log any non-zero status. The file also
 * holds the 3x3 matrix math that feeds these requests. That math covers a hue/saturation matrix
 * flattened row-major into a nine-float coefficient array, and an RGB-to-XYZ matrix built from
 * chromaticity coordinates together with its inverse.
 */
using System;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;
using ColorDataLegacy = PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.ColorDataLegacy;
using DisplayDataLegacy = PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.DisplayDataLegacy;
using PellaRel.ZALSAREL.CoreLibrary.Logging;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy
{
    public partial class EscapeCallLegacy : IEscapeInterface
    {
        /// <summary>
        /// Gives the caller's struct fresh arrays and zeroes its scalar fields. The support flag
        /// and the current and next bezel values get six slots each, while display UIDs and maximum
        /// bezel values get seven (6 + 1). The two loops follow those two sizes, so changing one
        /// count means changing both the allocation and its loop bound.
        /// </summary>
        private void InitializeBezelArgs(ref DisplayDataLegacy.CUI_ESC_GET_SET_BEZEL_ARGS bezelArgs)
        {
            bezelArgs.bBezelSupport = new byte[6];
            bezelArgs.ulDisplayUIDs = new uint[6 + 1];
            bezelArgs.stMaxBezelValues = new DisplayDataLegacy.CUI_ESC_BEZEL_VALUES[6 + 1];
            bezelArgs.stBezelValues = new DisplayDataLegacy.CUI_ESC_BEZEL_VALUES[6];
            bezelArgs.stNextBezelValues = new DisplayDataLegacy.CUI_ESC_BEZEL_VALUES[6];
            bezelArgs.bBezelStatus = 0;
            bezelArgs.ulCollageConfig = 0;
            bezelArgs.ulNumBezelValues = 0;
            for (int iterator = 0; iterator < 6; iterator++)
            {
                bezelArgs.bBezelSupport[iterator] = 0;
                bezelArgs.stBezelValues[iterator].lBezelX = 0;
                bezelArgs.stBezelValues[iterator].lBezelY = 0;
                bezelArgs.stNextBezelValues[iterator].lBezelX = 0;
                bezelArgs.stNextBezelValues[iterator].lBezelY = 0;
            }

            for (int iterator = 0; iterator < 6 + 1; iterator++)
            {
                bezelArgs.ulDisplayUIDs[iterator] = 0;
                bezelArgs.stMaxBezelValues[iterator].lBezelX = 0;
                bezelArgs.stMaxBezelValues[iterator].lBezelY = 0;
            }
        }

        /// <summary>
        /// {3} (3x3) matrix multiplication
        /// </summary>
        /// <param name="matrix1"> 3x3 matrix</param>
        /// <param name="matrix2"> 3x3 matrix</param>
        /// <param name="result">result of multiplication</param>
        private void matrixmult_3x3(float[,] matrix1, float[,] matrix2, ref float[,] result)
        {
            // Computes result = matrix1 × matrix2: entry [row, col] is the dot product of
            // matrix1's row and matrix2's column. The result must already be a 3x3 array and must
            // not be the same array as either input, because its entries are overwritten while the
            // inputs are still being read.
            int iterator, jterator;
            for (jterator = 0; jterator < 3; jterator++)
            {
                {
                    for (iterator = 0; iterator < 3; iterator++)
                    {
                        result[jterator, iterator] = (float)matrix1[jterator, 0] * matrix2[0, iterator] +
                        matrix1[jterator, 1] * matrix2[1, iterator] + matrix1[jterator, 2] * matrix2[2, iterator];
                    }
                }
            }
        }

        /// <summary>
        /// Calculate Matrix Determinant
        /// </summary>
        /// <returns>Determinant for Matrix</returns>
        private float mat_Determinant(float[,] s)
        {
            // Expands by cofactors along the first column. For example, the identity gives 1, and
            // diag(2, 4, 5) gives 2 × (4 × 5 − 0) = 40.
            float determinant = s[0, 0] * (s[1, 1] * s[2, 2] - s[2, 1] * s[1, 2]) -
                s[1, 0] * (s[0, 1] * s[2, 2] - s[2, 1] * s[0, 2]) +
                s[2, 0] * (s[0, 1] * s[1, 2] - s[1, 1] * s[0, 2]);
            return determinant;
        }

        /// <summary>
        /// For the RGB case it builds the product YUV_To_RGB_709 · Saturation · Hue ·
        /// RGB_To_YUV_709. Applied to a column vector, the rightmost factor acts first, so the
        /// colour is converted, rotated, scaled and converted back. The nine results are written
        /// row-major into CoEff.
        /// </summary>
        private void ApplyHueSaturationCorrection(float fHue, float fSaturation, bool bRGB, ref float[] CoEff)
        {
            float fHueDegree = fHue;
            float fSaturationPercent = fSaturation;
            // Hue arrives in degrees. At 90° the radians are π/2, cos is 0 and sin is 1, so the
            // hue matrix maps the second and third components (a, b) to (−b, a). The first
            // component passes through unchanged.
            float fHueRad = fHueDegree * (float)(Math.PI / 180.0);
            float fHueCosine = (float)Math.Cos(fHueRad);
            float fHueSine = (float)Math.Sin(fHueRad);
            //R-G-B to Y-U-V for (709) (Step - 1)
            float[,] YUV = new float[3, 3];
            // Holds the middle product of the RGB chain. YUV is reused as the first and the final
            // output, which works because the last multiplication reads only RGB_tmp and
            // RGB_To_YUV_709. The saturation percent becomes a scale: −15 gives 0.85, +15 gives
            // 1.15 and −100 gives 0, which zeroes the second and third components.
            float[,] RGB_tmp = new float[3, 3];
            //For Hue - Rotation in YUV domain is finished without any saturation adjustment (Step - 2)
            float[,] HueMatrix = new float[3, 3]
                                        {
                                            {1.0000f,0.0000f,  0.0000f},
                                            { 0.0000f,fHueCosine,    -fHueSine},
                                            { 0.0000f,fHueSine,      fHueCosine}
                                        };
            //For applying Saturation. Convert Saturation value to valid range. 
            //Saturation value is in terms of percent ex.+-15%, so divide it by 100 and add to 1.
            float fSaturation_New = 1 + fSaturationPercent / 100;

            //For Saturation - Rotation in YUV Domain with no Hue - Rotation (Step - 3)
            float[,] SaturationMatrix = new float[3, 3]
                                                {
                                                    {1.0000f,0.0000f,           0.0000f},
                                                    { 0.0000f,fSaturation_New,  0.0000f},
                                                    { 0.0000f,0.0000f,          fSaturation_New},
                                                };
            //Multiply all the matrices according to the format of input and output.
            //YUV_To_RGB_709 (Step - 4)
            if (bRGB)
            {
                //Y-U-V to RGB(709) (Step - 5)
                matrixmult_3x3(YUV_To_RGB_709, SaturationMatrix, ref YUV); //(Step - 5)YUV_To_RGB_709 * Saturation_tmp
                // Multiplies in the hue rotation, producing YUV_To_RGB_709 · Saturation · Hue.
                matrixmult_3x3(YUV, HueMatrix, ref RGB_tmp);//[(Step - 5) * (Step - 4)]HueMatrix *[YUV_To_RGB_709 * Saturation_tmp]
                // Closes the chain with the RGB-to-YUV factor so the final matrix takes RGB input
                // and gives RGB output.
                matrixmult_3x3(RGB_tmp, RGB_To_YUV_709, ref YUV); //[(Step - 1)R-G-B to Y-U-V for (709)] * [HueMatrix *[YUV_To_RGB_709 * Saturation_tmp]]
            }
            else
            {
                // Without RGB conversion the coefficients are just Saturation × Hue, applied
                // directly in the domain where the rotation and scaling are defined.
                matrixmult_3x3(SaturationMatrix, HueMatrix, ref YUV);
            }
            // Flattens the matrix row by row: CoEff[0..2] is row 0, CoEff[3..5] is row 1 and
            // CoEff[6..8] is row 2. CoEff must hold at least nine elements, or the indexer throws
            // IndexOutOfRangeException.
            int iterator = 0;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    CoEff[iterator] = YUV[i, j];
                    iterator += 1;
                }
            }
        }

        /// <summary>
        /// Takes a shortcut only when hue is exactly 0 or 360 and saturation is exactly 0. A hue of
        /// 0.0001 goes through the full calculation.
        /// </summary>
        private void ValidateAndCorrect(float fHue, float fSaturation, bool bRGB, ref float[] CoEff)
        {
            //If default values are being applied for Hue and Saturation, matrix should be identity.
            if (0.0f.Equals(fHue) || 360.0f.Equals(fHue))
            {
                if (0.0f.Equals(fSaturation))
                {
                    // Only the diagonal slots 0, 4 and 8 are set here. CoEff becomes an identity
                    // matrix only if its off-diagonal entries are already zero when passed in.
                    CoEff[0] = CoEff[4] = CoEff[8] = 1;
                    return;
                }
            }
            ApplyHueSaturationCorrection(fHue, fSaturation, bRGB, ref CoEff);
        }

        private NTStatus GetHueSaturationMatrix(ref ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS CSCArgs)
        {
            // Matrix type and operation type are overwritten here, so whatever the caller put in
            // these two fields is ignored.
            CSCArgs.eMatrixType = ColorDataLegacy.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eHueAndSaturationMatrixType;
            CSCArgs.eCSCOperationType = ColorDataLegacy.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_GET_CSC_PARAMETERS;

            // Get and Set share the same escape code, COM_ESC_GET_SET_CSC_COEFFICIENTS. Only
            // eCSCOperationType tells the driver which one is meant. CSCArgs goes by ref, so
            // anything the escape writes into it reaches the caller.
            GFX_ESCAPE_HEADER EscapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            return DriverInterface<ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS>.InvokeDriverEscape(AdapterID, EscapeHeader, ref CSCArgs, false);

        }

        private NTStatus SetHueSaturationMatrix(ref ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS CSCArgs)
        {
            // Same request as GetHueSaturationMatrix except that the operation is SET. The
            // coefficients and display ID must already be filled in by the caller.
            CSCArgs.eMatrixType = ColorDataLegacy.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eHueAndSaturationMatrixType;
            CSCArgs.eCSCOperationType = ColorDataLegacy.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;

            GFX_ESCAPE_HEADER EscapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            return DriverInterface<ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS>.InvokeDriverEscape(AdapterID, EscapeHeader, ref CSCArgs, false);
        }

        /// <summary>
        ///   <para>Get the last applied WG CSC matrix</para>
        /// </summary>
        /// <param name="CSCArgs">Driver escape to fetch the WG CSC matrix</param>
        /// <returns>NTStatus result code</returns>
        private NTStatus GetWideGamutMatrix(ref ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            // Uses the custom wide gamut matrix type on the shared CSC escape. The struct is the
            // _WG variant, not the hue/saturation one.
            CSCArgs.eMatrixType = ColorDataLegacy.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomWideGamutMatrixType;
            CSCArgs.eCSCOperationType = ColorDataLegacy.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_GET_CSC_PARAMETERS;

            GFX_ESCAPE_HEADER EscapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            return DriverInterface<ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG>.InvokeDriverEscape(AdapterID, EscapeHeader, ref CSCArgs, false);
        }

        /// <summary>
        ///   <para> Apply the WG Matrix</para>
        /// </summary>
        /// <param name="CSCArgs">Driver escape to Set the WG CSC matrix</param>
        /// <returns>NTStatus result code</returns>
        private NTStatus SetWideGamutMatrix(ref ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            CSCArgs.eMatrixType = ColorDataLegacy.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomWideGamutMatrixType;
            CSCArgs.eCSCOperationType = ColorDataLegacy.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;

            GFX_ESCAPE_HEADER EscapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            return DriverInterface<ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG>.InvokeDriverEscape(AdapterID, EscapeHeader, ref CSCArgs, false);
        }

        /// <summary>
        ///   <para>Get Narrow Gamut CSC matrix</para>
        /// </summary>
        /// <param name="CSCArgs">Driver escape to fetch the Narrow Gamut CSC matrix</param>
        /// <returns>NTStatus result code</returns>
        private NTStatus GetNarrowGamutMatrix(ref ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            // Identical to GetWideGamutMatrix except for the narrow gamut matrix type.
            CSCArgs.eMatrixType = ColorDataLegacy.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomNarrowGamutMatrixType;
            CSCArgs.eCSCOperationType = ColorDataLegacy.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_GET_CSC_PARAMETERS;

            GFX_ESCAPE_HEADER EscapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            return DriverInterface<ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG>.InvokeDriverEscape(AdapterID, EscapeHeader, ref CSCArgs, false);
        }

        /// <summary>
        ///   <para>Set Narrow Gamut CSC matrix</para>
        /// </summary>
        /// <param name="CSCArgs">Driver escape to Set the Narrow Gamut CSC matrix</param>
        /// <returns>NTStatus result code</returns>
        private NTStatus SetNarrowGamutMatrix(ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            // CSCArgs is taken by value here, so the ref in the call below refers to this method's
            // own parameter and not to a variable of the caller.
            CSCArgs.eMatrixType = ColorDataLegacy.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomNarrowGamutMatrixType;
            CSCArgs.eCSCOperationType = ColorDataLegacy.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;

            GFX_ESCAPE_HEADER EscapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            return DriverInterface<ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG>.InvokeDriverEscape(AdapterID, EscapeHeader, ref CSCArgs, false);
        }

        private NTStatus GetColorSpace(int displayID, ref ColorDataLegacy.CUI_ESC_GET_SET_COLORSPACE colorSpace)
        {
            // Display ID, GET operation and a zeroed bEnablePreference are written before the
            // call. The struct goes by ref, so the driver's answer lands in the caller's variable.
            colorSpace.ulDisplayUID = displayID;
            colorSpace.OpType = ColorDataLegacy.CUI_ESC_OPERATION_TYPE.CUI_ESC_COLORSPACE_OPTYPE_GET;
            colorSpace.bEnablePreference = 0;
            GFX_ESCAPE_HEADER EscapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_SET_COLORSPACE);
            NTStatus driverEscStatus = DriverInterface<ColorDataLegacy.CUI_ESC_GET_SET_COLORSPACE>.InvokeDriverEscape(AdapterID, EscapeHeader, ref colorSpace, false);
            // Any non-zero status is logged as a failure. The status is still returned either way,
            // so callers must check it themselves.
            if ((uint)driverEscStatus != 0u)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetColorSpace. Driver Escape Failed.", LogLevel.Error, null, LogFilters.None);
            }
            return driverEscStatus;
        }

        private NTStatus SetColorSpace(ColorDataLegacy.CUI_ESC_GET_SET_COLORSPACE colorSpace)
        {
            // Only OpType is set here; the display UID and all other fields must come from the
            // caller. The struct is taken by value, so nothing written by the escape is passed
            // back.
            GFX_ESCAPE_HEADER EscapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_SET_COLORSPACE);
            colorSpace.OpType = ColorDataLegacy.CUI_ESC_OPERATION_TYPE.CUI_ESC_COLORSPACE_OPTYPE_SET;
            NTStatus driverEscStatus = DriverInterface<ColorDataLegacy.CUI_ESC_GET_SET_COLORSPACE>.InvokeDriverEscape(AdapterID, EscapeHeader, ref colorSpace, false);
            if ((uint)driverEscStatus != 0u)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("SetColorSpace. Driver Escape Failed.", LogLevel.Error, null, LogFilters.None);
            }
            return driverEscStatus;
        }

        public NTStatus GetDriverGamma(int deviceID, ref ColorDataLegacy.CUI_ESC_SET_GAMMA_ARGS dispGamma)
        {
            // The LUT type is forced to relative before reading. The request uses
            // COM_ESC_GET_LAST_APPLIED_GAMMA, not the shared get/set pattern used for CSC.
            dispGamma.ulDeviceUID = deviceID;
            dispGamma.eLUTType = ColorDataLegacy.CUI_ESC_GAMMA_LUT_TYPE.CUI_ESC_LUT_TYPE_RELATIVE;

            GFX_ESCAPE_HEADER EscapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_LAST_APPLIED_GAMMA);
            NTStatus driverEscStatus = DriverInterface<ColorDataLegacy.CUI_ESC_SET_GAMMA_ARGS>.InvokeDriverEscape(AdapterID, EscapeHeader, ref dispGamma, false);
            if ((uint)driverEscStatus != 0u)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetDriverGamma. Driver Escape Failed.", LogLevel.Error, null, LogFilters.None);
            }
            return driverEscStatus;
        }

        public NTStatus SetDriverGamma(int deviceID, ColorDataLegacy.CUI_ESC_SET_GAMMA_ARGS dispGamma)
        {
            // Sends the same struct layout with COM_ESC_SET_GAMMA, again forcing the relative LUT
            // type and the given device ID. The gamma table itself must already be in dispGamma.
            dispGamma.ulDeviceUID = deviceID;
            dispGamma.eLUTType = ColorDataLegacy.CUI_ESC_GAMMA_LUT_TYPE.CUI_ESC_LUT_TYPE_RELATIVE;

            GFX_ESCAPE_HEADER EscapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_SET_GAMMA);
            NTStatus driverEscStatus = DriverInterface<ColorDataLegacy.CUI_ESC_SET_GAMMA_ARGS>.InvokeDriverEscape(AdapterID, EscapeHeader, ref dispGamma, false);
            if ((uint)driverEscStatus != 0u)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("SetDriverGamma. Driver Escape Failed.", LogLevel.Error, null, LogFilters.None);
            }
            return driverEscStatus;
        }

        private NTStatus GetWideGamut(int displayID, ref ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG WideGamutCSC)
        {
            // The support flag is zeroed on input, and GetWideGamutMatrix only touches the type
            // fields. So a non-zero flag seen afterwards was written by the escape.
            WideGamutCSC.ulDisplayID = displayID;
            WideGamutCSC.bIsWGFeatureSuported = 0;
            NTStatus driverEscStatus = GetWideGamutMatrix(ref WideGamutCSC);
            if ((uint)driverEscStatus != 0u)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetWideGamut. Driver Escape Failed.", LogLevel.Error, null, LogFilters.None);
            }
            return driverEscStatus;
        }

        private NTStatus GetNarrowGamut(int displayID, ref ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG NarrowGamutCSC)
        {
            // Same pattern as GetWideGamut, routed through the narrow gamut matrix type.
            NarrowGamutCSC.ulDisplayID = displayID;
            NarrowGamutCSC.bIsWGFeatureSuported = 0;
            NTStatus driverEscStatus = GetNarrowGamutMatrix(ref NarrowGamutCSC);
            if ((uint)driverEscStatus != 0u)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetNarrowGamut. Driver Escape Failed.", LogLevel.Error, null, LogFilters.None);
            }
            return driverEscStatus;
        }

        private NTStatus GetHueSaturation(int displayID, ref ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS HueSaturationCSC)
        {
            // bCSCFeatureSupport is zeroed before the request for the same reason that the wide
            // gamut wrappers zero their flag.
            HueSaturationCSC.ulDisplayID = displayID;
            HueSaturationCSC.bCSCFeatureSupport = 0;
            NTStatus driverEscStatus = GetHueSaturationMatrix(ref HueSaturationCSC);
            if ((uint)driverEscStatus != 0u)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetHueSaturation. Driver Escape Failed.", LogLevel.Error, null, LogFilters.None);
            }
            return driverEscStatus;

        }

        /// <summary>
        /// Turns on the custom wide gamut CSC for the desktop. Gamut expansion is requested only
        /// when the struct's bIsWGFeatureSuported is non-zero, such as a value read back by
        /// GetWideGamut. The status from SetWideGamutMatrix is discarded.
        /// </summary>
        private void EnableCSCBlocks(int displayID, ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            CSCArgs.eCSCOperationType = ColorDataLegacy.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
            CSCArgs.eMatrixType = ColorDataLegacy.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomWideGamutMatrixType;
            CSCArgs.stCustomWGParams.eFlag = ColorDataLegacy.CUI_ESC_CSC_CUSTOM_FLAG_EN.CUI_ESC_eEnCustomCSCForDesktop;
            CSCArgs.ulDisplayID = displayID;
            CSCArgs.stCustomWGParams.bEnableGamutExpansion = CSCArgs.bIsWGFeatureSuported;
            CSCArgs.stCustomWGParams.bEnable = 1;
            SetWideGamutMatrix(ref CSCArgs);


        }

        /// <summary>
        /// Sends the gamut LUT matrix type with gamut expansion off and bEnable set to 1. It calls
        /// the escape directly because SetWideGamutMatrix would overwrite eMatrixType with the wide
        /// gamut type. The returned status is discarded.
        /// </summary>
        private void DisableGEunit(int displayID, ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            CSCArgs.eCSCOperationType = ColorDataLegacy.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
            CSCArgs.eMatrixType = ColorDataLegacy.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomGamutLUTMatrix;
            CSCArgs.stCustomWGParams.eFlag = ColorDataLegacy.CUI_ESC_CSC_CUSTOM_FLAG_EN.CUI_ESC_eEnCustomCSCForDesktop;
            CSCArgs.ulDisplayID = displayID;
            CSCArgs.stCustomWGParams.bEnableGamutExpansion = 0;
            CSCArgs.stCustomWGParams.bEnable = 1;
            GFX_ESCAPE_HEADER EscapeHeader = GetDisplayHeader(CUI_COM_FUNCTIONS.COM_ESC_GET_SET_CSC_COEFFICIENTS);
            DriverInterface<ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG>.InvokeDriverEscape(AdapterID, EscapeHeader, ref CSCArgs, false);

        }

        /// <summary>
        /// Prepares an RGB-to-RGB hue/saturation request and copies the first nine coefficients
        /// into stConfigParams.flCSCCoefecients. Array.Copy throws if CoEff or that destination is
        /// null or shorter than nine elements.
        /// </summary>
        private void EnableHueSatCSC(int displayID, ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS CSCArgs, float[] CoEff)
        {
            CSCArgs.eCSCOperationType = ColorDataLegacy.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
            CSCArgs.eMatrixType = ColorDataLegacy.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eHueAndSaturationMatrixType;
            CSCArgs.ulDisplayID = displayID;
            CSCArgs.stConfigParams.eCSCMode = ColorDataLegacy.CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN.CUI_ESC_eCSC_Rgb_Rgb;
            CSCArgs.bCSCFeatureSupport = 1;
            Array.Copy(CoEff, CSCArgs.stConfigParams.flCSCCoefecients, 9);
        }

        /// <summary>
        /// Sends a request only when stCustomWGParams.bEnable is 0; otherwise it does nothing.
        /// Matrix type, operation and display ID are overwritten, but the custom parameters go to
        /// the driver exactly as passed in, including that bEnable of 0.
        /// </summary>
        private void EnableWGCSCBlocks(int displayID, ColorDataLegacy.CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            if (CSCArgs.stCustomWGParams.bEnable == 0)
            {
                CSCArgs.eCSCOperationType = ColorDataLegacy.CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
                CSCArgs.eMatrixType = ColorDataLegacy.CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomWideGamutMatrixType;
                CSCArgs.ulDisplayID = displayID;
                SetWideGamutMatrix(ref CSCArgs);
            }
        }

        /// <summary>
        /// Completes the chromaticity triple so that x + y + z = 1. For example, x = 0.3 and y =
        /// 0.6 give z = 0.1.
        /// </summary>
        private void Fill_coordinate(ref ColorDataLegacy.COORDINATE r, float xx, float yy)
        {
            r.x = xx;
            r.y = yy;
            r.z = 1.0f - xx - yy;
        }

        /// <summary>
        /// Inverts a by dividing the adjugate by the determinant, writing into d, which must be a
        /// separate, already allocated 3x3 array. For diag(2, 4, 5) the determinant is 40 and
        /// d[0,0] = (5 × 4) / 40 = 0.5.
        /// </summary>
        private void Mat_Invert3x3(float[,] a, float[,] d)
        {
            float det;
            det = mat_Determinant(a);            
            // An exactly zero determinant is replaced by 1e-9, so the result is large finite
            // values rather than infinities. A tiny non-zero determinant is used as it is.
            if (det.Equals(0))
            {
                det = 1E-9f;
            }
            det = (1.0f / det);
            d[0, 0] = det * (a[2, 2] * a[1, 1] - a[2, 1] * a[1, 2]);
            d[0, 1] = det * (-(a[2, 2] * a[0, 1] - a[2, 1] * a[0, 2]));
            d[0, 2] = det * (a[1, 2] * a[0, 1] - a[1, 1] * a[0, 2]);
            d[1, 0] = det * (-(a[2, 2] * a[1, 0] - a[2, 0] * a[1, 2]));
            d[1, 1] = det * (a[2, 2] * a[0, 0] - a[2, 0] * a[0, 2]);
            d[1, 2] = det * (-(a[1, 2] * a[0, 0] - a[1, 0] * a[0, 2]));
            d[2, 0] = det * (a[2, 1] * a[1, 0] - a[2, 0] * a[1, 1]);
            d[2, 1] = det * (-(a[2, 1] * a[0, 0] - a[2, 0] * a[0, 1]));
            d[2, 2] = det * (a[1, 1] * a[0, 0] - a[1, 0] * a[0, 1]);
         
        }

        /// <summary>
        /// Builds the matrix whose columns are the red, green and blue chromaticities, each scaled
        /// by a weight. The weights are chosen so that RGB (1,1,1) maps to the white point with Y =
        /// 1. Outputs must be preallocated 3x3 arrays.
        /// </summary>
        private void ComputeRGB_XYZTransformation(ColorDataLegacy.COORDINATE red, ColorDataLegacy.COORDINATE green, ColorDataLegacy.COORDINATE blue, ColorDataLegacy.COORDINATE white, ref float[,] RGB_To_XYZ, ref float[,] XYZ_To_RGB)
        {
            // Solves white = cr·red + cg·green + cb·blue in the xy plane by Cramer's rule, with
            // blue as the origin. determinant uses the columns (red − blue, green − blue), and
            // determinant_1 and determinant_2 replace the red and green columns with white − blue.
            // Collinear primaries give a zero determinant, and float division then yields infinity
            // or NaN rather than an exception.
            float determinant = (red.x - blue.x) * (green.y - blue.y) - (red.y - blue.y) * (green.x - blue.x);
            float determinant_1 = (white.x - blue.x) * (green.y - blue.y) - (white.y - blue.y) * (green.x - blue.x);
            float determinant_2 = (red.x - blue.x) * (white.y - blue.y) - (red.y - blue.y) * (white.x - blue.x);

            float coeff_red = determinant_1 / determinant;
            float coeff_green = determinant_2 / determinant;
            // Blue's weight follows because the three weights sum to 1 in chromaticity space.
            float coeff_blue = 1.0f - coeff_red - coeff_green;

            // Dividing by white.y normalizes luminance. Row 1 sums to (cr·red.y + cg·green.y +
            // cb·blue.y) / white.y = white.y / white.y = 1, so white maps to Y = 1. A white.y of
            // zero yields infinities.
            RGB_To_XYZ[0, 0] = coeff_red * red.x / white.y;
            RGB_To_XYZ[0, 1] = coeff_green * green.x / white.y;
            RGB_To_XYZ[0, 2] = coeff_blue * blue.x / white.y;
            RGB_To_XYZ[1, 0] = coeff_red * red.y / white.y;
            RGB_To_XYZ[1, 1] = coeff_green * green.y / white.y;
            RGB_To_XYZ[1, 2] = coeff_blue * blue.y / white.y;
            RGB_To_XYZ[2, 0] = coeff_red * red.z / white.y;
            RGB_To_XYZ[2, 1] = coeff_green * green.z / white.y;
            RGB_To_XYZ[2, 2] = coeff_blue * blue.z / white.y;

            // The inverse is computed only when the caller supplies an array for it. Passing null
            // skips it and returns just the forward matrix.
            if (XYZ_To_RGB != null)
            {
                Mat_Invert3x3(RGB_To_XYZ, XYZ_To_RGB);
            }
        }
    }
}

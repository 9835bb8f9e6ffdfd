/*
 * Reads a display's color capabilities from the legacy driver and builds and sends wide-gamut,
 * gamut-expansion and hue/saturation settings back through escape calls. GetDisplayColorsFeatures
 * queries gamma, hue/saturation, gamut and color-space state and caches the hue/saturation
 * arguments in the shared _HueSaturationCSC field, which SetHueSaturationWG reads later. The
 * wide-gamut setters follow one order: read the current gamut arguments, compute CSC coefficients
 * from their chromaticities, zero the 17-entry gamut-expansion LUT, refill it for the chosen
 * level, then write everything back with SetWideGamutMatrix. The flCSCCoefecients array holds four
 * 3x3 float blocks starting at float indices 0, 9, 18 and 27.
 */
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Power;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;
using System;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.ColorDataLegacy;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.DisplayDataLegacy;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.OverrideDataLegacy;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy
{
    public partial class EscapeCallLegacy : IEscapeInterface
    {
        /// <summary>
        /// Derives the gamut-mapping matrix from the chromaticity values already in CSCArgs and
        /// writes four 3x3 blocks into its flCSCCoefecients array. On invalid primaries it returns
        /// early and leaves that array as it was.
        /// </summary>
        private void CalculateCSCCoeffs(CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {

            float[,] preRGB_XYZ = new float[3, 3];
            float[,] postRGB_XYZ = new float[3, 3];
            float[,] postPreXYZ = new float[3, 3];
            float[,] RGB = new float[3, 3];
            float[,] YUV = new float[3, 3];

            COORDINATE primaryRed = new COORDINATE();
            COORDINATE primaryGreen = new COORDINATE();
            COORDINATE primaryBlue = new COORDINATE();
            COORDINATE whitePointTarget = new COORDINATE();

            // Chromaticity coordinates arrive as unsigned integers scaled by 1024, so dividing
            // gives the real CIE value; for example 655 / 1024 is about 0.64.
            float factor = 1024;

            Fill_coordinate(ref primaryRed, CSCArgs.stCustomWGParams.stChromaticityDetails.Red.usXScaledBy1024 / factor, CSCArgs.stCustomWGParams.stChromaticityDetails.Red.usYScaledBy1024 / factor);
            Fill_coordinate(ref primaryGreen, CSCArgs.stCustomWGParams.stChromaticityDetails.Green.usXScaledBy1024 / factor, CSCArgs.stCustomWGParams.stChromaticityDetails.Green.usYScaledBy1024 / factor);
            Fill_coordinate(ref primaryBlue, CSCArgs.stCustomWGParams.stChromaticityDetails.Blue.usXScaledBy1024 / factor, CSCArgs.stCustomWGParams.stChromaticityDetails.Blue.usYScaledBy1024 / factor);
            Fill_coordinate(ref whitePointTarget, CSCArgs.stCustomWGParams.stChromaticityDetails.White.usXScaledBy1024 / factor, CSCArgs.stCustomWGParams.stChromaticityDetails.White.usYScaledBy1024 / factor);

            // Returns if any primary has an x or y of zero or less, which covers the all-zero case
            // reported by the driver. The white point is not part of this check.
            if ((primaryRed.x <= 0) || (primaryRed.y <= 0) || (primaryGreen.x <= 0) || (primaryGreen.y <= 0) || (primaryBlue.x <= 0) || (primaryBlue.y <= 0))
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("CalculateCSCCoeffs. Color is all 0.", LogLevel.Error);
                return;
            }

            // postRGB_XYZ is the target-primaries transform; multiplying it by the fixed 709
            // source-gamut matrix gives the single matrix that maps source colors onto the panel's
            // primaries.
            ComputeRGB_XYZTransformation(primaryRed, primaryGreen, primaryBlue, whitePointTarget, ref preRGB_XYZ, ref postRGB_XYZ);
            matrixmult_3x3(postRGB_XYZ, XYZ_709SOURCEGAMUT, ref postPreXYZ);

            int stride = 9;
            // BlockCopy offsets and counts are in bytes: 9 * sizeof(float) is byte 36, so the 36
            // bytes (nine floats) of the 3x3 matrix land at float indices 9 to 17.
            Buffer.BlockCopy(postPreXYZ, 0, CSCArgs.stCustomWGParams.flCSCCoefecients, stride * sizeof(float), 36);
            stride = 0; ;
            // The same matrix is also stored as the first block, float indices 0 to 8.
            Buffer.BlockCopy(postPreXYZ, 0, CSCArgs.stCustomWGParams.flCSCCoefecients, stride * sizeof(float), 36);

            // The product with the 709 YUV-to-RGB matrix fills the block at float indices 27 to
            // 35.
            matrixmult_3x3(postPreXYZ, YUV_To_RGB_709, ref RGB);
            stride = 27;
            Buffer.BlockCopy(RGB, 0, CSCArgs.stCustomWGParams.flCSCCoefecients, stride * sizeof(float), 36);
            // The product with the 601 matrix fills the block at float indices 18 to 26.
            matrixmult_3x3(postPreXYZ, YUV_To_RGB_601, ref YUV);
            stride = 18;
            Buffer.BlockCopy(YUV, 0, CSCArgs.stCustomWGParams.flCSCCoefecients, stride * sizeof(float), 36);
        }

        /// <summary>
        /// Same computation as CalculateCSCCoeffs, but WGArgs is passed by ref and the BlockCopy
        /// offsets are written directly in bytes. HueSaturationArgs is not read by this method.
        /// </summary>
        private void CalculateCSCCoeffsEx(ref CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG WGArgs, CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS HueSaturationArgs)
        {
            float factor = 1024;

            float[,] preRGB_XYZ = new float[3, 3];
            float[,] postRGB_XYZ = new float[3, 3];
            float[,] postPreXYZ = new float[3, 3];
            float[,] RGB = new float[3, 3];
            float[,] YUV = new float[3, 3];

            COORDINATE primaryRed = new COORDINATE();
            COORDINATE primaryGreen = new COORDINATE();
            COORDINATE primaryBlue = new COORDINATE();
            COORDINATE whitePointTarget = new COORDINATE();

            Fill_coordinate(ref primaryRed, WGArgs.stCustomWGParams.stChromaticityDetails.Red.usXScaledBy1024 / factor, WGArgs.stCustomWGParams.stChromaticityDetails.Red.usYScaledBy1024 / factor);
            Fill_coordinate(ref primaryGreen, WGArgs.stCustomWGParams.stChromaticityDetails.Green.usXScaledBy1024 / factor, WGArgs.stCustomWGParams.stChromaticityDetails.Green.usYScaledBy1024 / factor);
            Fill_coordinate(ref primaryBlue, WGArgs.stCustomWGParams.stChromaticityDetails.Blue.usXScaledBy1024 / factor, WGArgs.stCustomWGParams.stChromaticityDetails.Blue.usYScaledBy1024 / factor);
            Fill_coordinate(ref whitePointTarget, WGArgs.stCustomWGParams.stChromaticityDetails.White.usXScaledBy1024 / factor, WGArgs.stCustomWGParams.stChromaticityDetails.White.usYScaledBy1024 / factor);

            // Any primary coordinate that is zero or negative stops the method before any
            // coefficients are written.
            if ((primaryRed.x <= 0) || (primaryRed.y <= 0) || (primaryGreen.x <= 0) || (primaryGreen.y <= 0) || (primaryBlue.x <= 0) || (primaryBlue.y <= 0))
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("CalculateCSCCoeffsEx. Color is all 0.", LogLevel.Error);
                return;
            }

            ComputeRGB_XYZTransformation(primaryRed, primaryGreen, primaryBlue, whitePointTarget,ref preRGB_XYZ, ref postRGB_XYZ);
            matrixmult_3x3(postRGB_XYZ, XYZ_709SOURCEGAMUT, ref postPreXYZ);

            int stride = 36;
            int length = 36;
            // Byte offset 36 equals float index 9; length 36 bytes is one 3x3 float matrix.
            Buffer.BlockCopy(postPreXYZ, 0, WGArgs.stCustomWGParams.flCSCCoefecients, stride, length);
            stride = 0;
            Buffer.BlockCopy(postPreXYZ, 0, WGArgs.stCustomWGParams.flCSCCoefecients, stride, length);

            matrixmult_3x3(postPreXYZ, YUV_To_RGB_709, ref RGB);
            // Byte offset 108 is float index 27, matching the 709 block position used by
            // CalculateCSCCoeffs.
            stride = 108;
            Buffer.BlockCopy(RGB, 0, WGArgs.stCustomWGParams.flCSCCoefecients, stride, length);
            // The YUV block here is derived from postPreXYZ, so this output matches
            // CalculateCSCCoeffs for the same input.
            matrixmult_3x3(postPreXYZ, YUV_To_RGB_601, ref YUV);
            // Byte offset 72 is float index 18, the same slot CalculateCSCCoeffs uses for the 601
            // block.
            stride = 72;
            Buffer.BlockCopy(YUV, 0, WGArgs.stCustomWGParams.flCSCCoefecients, stride, length);

        }

        /// <summary>
        /// Zeroes all 17 gamut-expansion LUT entries so that a later FillLUTCoeffs call, which
        /// leaves some indices untouched for lower levels, starts from a known state.
        /// </summary>
        private void ClearLUTCoeffs(ref CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
           for(int i = 0; i < 17; i++)
            {
                CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = 0.0f;
            }
        }
        /// <summary>
        /// Lowers every LUT entry by one correction derived from hue and saturation and clamps the
        /// results at zero, so that larger hue or saturation changes weaken gamut expansion.
        /// </summary>
        private void ChangeWeights(ref CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs, float fHue, float fSaturation)
        {
            double hue = fHue;
            // Folds hue around 180 so that rotations in either direction count the same; 270
            // becomes 90.
            if (fHue >= 180)
            {
                hue = 360 - hue;
            }
            hue /= 180;
            var saturation = Math.Abs(fSaturation) / 100d;
            // The larger of the two normalised values sets the correction on a 0-to-32 scale.
            // Example: hue 270 gives 90 / 180 = 0.5 and saturation -40 gives 0.4, so the
            // correction is 0.5 * 32 = 16. An entry of 28.8 then becomes 12.8, and an entry of 9.6
            // becomes 0.
            double correction = Math.Max(hue, saturation) * 32;
            for (int i = 0; i < 17; ++i)
            {
                float f = CSCArgs.stCustomWGParams.flGELUTCoefficients[i];
                f = f - (float)correction;
                // Negative results are stored as 0, so no entry ever drops below zero.
                if (f < 0)
                {
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = 0;
                }
                else
                {
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = f;
                }
            }
        }

        /// <summary>
        /// Writes a fixed ramp into the 17-entry LUT for expansion levels 2 to 5, then always sets
        /// the request header so the arguments become a set-LUT request for displayID. Indices that
        /// a level does not assign keep their previous values.
        /// </summary>
        private void FillLUTCoeffs(int displayID, ref CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs, int gamutExpansionLevel, bool bflag)
        {
            switch (gamutExpansionLevel)
            {
                case 2:
                    {
                       
                        // Level 2 ramps indices 6 to 15 in steps of 3.2, from 3.2 up to 32.0, and
                        // leaves indices 0 to 5 as they were.
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[6] = 3.2f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[7] = 6.4f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[8] = 9.6f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[9] = 12.8f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[10] = 16.0f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[11] = 19.2f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[12] = 22.4f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[13] = 25.6f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[14] = 28.8f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[15] = 32.0f;
                        // The index here is the SET_REG_VALUE constant rather than a literal.
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[SET_REG_VALUE] = 32.0f;
                    }
                    break;
                case 3:
                    {
                        
                        // Level 3 ramps twice as steeply, 6.4 per step over indices 6 to 9, then
                        // holds 32.0 from index 10 to 16.
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[6] = 6.4f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[7] = 12.8f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[8] = 19.2f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[9] = 25.6f;

                        for (int i = 10; i < 17; i++)
                        {
                            CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = 32.0f;
                        }
                        
                    }
                    break;
                case 4:
                    {
                        
                        // Level 4 starts from a floor of 9.6 on indices 0 to 5, steps by 4.8 over
                        // indices 6 to 9, and holds 32.0 from 10 to 16.
                        for (int i = 0; (i < 6) && (i < 17); i++)
                        {
                            CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = 9.6f;
                        }
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[6] = 14.4f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[7] = 19.2f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[8] = 24.0f;
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[9] = 28.8f;

                        for (int i = 10; i < 17; i++)
                        {
                            CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = 32.0f;
                        }

                    }
                    break;
                case 5:
                    {
                        int i;
                        // Level 5 puts every LUT entry at the 32.0 maximum.
                        for (i = 0; i < 17; i++)
                        {
                            CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = 32.0f;
                        }

                        // With bflag true, the CSC coefficients stay as they are. Both callers in
                        // this class pass true.
                        if (bflag == true)
                        {
                            break;
                        }
                        else
                        {
                            int j;
                            int start = 9;
                            for (j = 0; j < 9; j++)
                            {
                                // With bflag false, the 3x3 block at float indices 9 to 17 is
                                // cleared, and its diagonal (9, 13 and 17) is then set to 1.0,
                                // giving an identity matrix.
                                CSCArgs.stCustomWGParams.flCSCCoefecients[start + j] = 0.0f;
                            }
                            CSCArgs.stCustomWGParams.flCSCCoefecients[start] = 1.0f;
                            CSCArgs.stCustomWGParams.flCSCCoefecients[start +4] = 1.0f;
                            CSCArgs.stCustomWGParams.flCSCCoefecients[start + 8] = 1.0f;
                            break;
                        }
                    }
                case 1:
                default:
                    // Level 1 and any unknown level leave the LUT unchanged. Only values other
                    // than 1 are logged as errors, and the header below is still filled in.
                    if(gamutExpansionLevel != 1)
                        LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("FillLUTCoeffs. default case - due to invalid paramater.", LogLevel.Error);
                    break;
            }

            // These header fields are set for every level, including the default case, so the
            // caller can pass the arguments straight to SetWideGamutMatrix.
            CSCArgs.eCSCOperationType = CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
            CSCArgs.eMatrixType = CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomGamutLUTMatrix;
            CSCArgs.stCustomWGParams.eFlag = CUI_ESC_CSC_CUSTOM_FLAG_EN.CUI_ESC_eEnCustomCSCForDesktop;
            CSCArgs.ulDisplayID = displayID;
            CSCArgs.stCustomWGParams.bEnableGamutExpansion = 1;
            CSCArgs.stCustomWGParams.bEnable = 1;

        }



    /// <summary>
    /// Applies the user's hue and saturation. It uses the wide-gamut path when the display supports
    /// it, and otherwise the plain hue/saturation CSC.
    /// </summary>
    public void SetHueSaturationWG(DisplayColorData colorData)
    {
            

            float[] newArgs = new float[9];

           
            if (colorData.ColorFeatures.WideGamutSuported)
            {
                CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG wideGamutArgs = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
                wideGamutArgs.ulDisplayID = colorData.DisplayID;
                // Starts from the driver's current wide-gamut arguments so that the chromaticity
                // data needed by CalculateCSCCoeffsEx is present.
                GetWideGamutMatrix(ref wideGamutArgs);
                // _HueSaturationCSC is filled in by GetDisplayColorsFeatures. If that has not run
                // yet, its coefficient array may be null, so a nine-element array is put in its
                // place.
                _HueSaturationCSC.stConfigParams.flCSCCoefecients = _HueSaturationCSC.stConfigParams.flCSCCoefecients ?? new float[9];
                // The LUT is zeroed before the coefficients are computed and before any fill, so
                // lower expansion levels do not inherit stale entries.
                ClearLUTCoeffs(ref wideGamutArgs);
                CalculateCSCCoeffsEx(ref wideGamutArgs, _HueSaturationCSC);
                EnableCSCBlocks(colorData.DisplayID, wideGamutArgs);
                // ChangeWeights must follow FillLUTCoeffs, because it reduces whatever ramp the
                // level just wrote.
                if (colorData.ColorFeatures.GamutExpansionSupported)
                {
                    FillLUTCoeffs(colorData.DisplayID, ref wideGamutArgs, colorData.ColorGamutExpansionLevel,true);
                    ChangeWeights(ref wideGamutArgs, colorData.Hue, colorData.Saturation);
                }
                else
                {
                    // Without gamut-expansion support, the GE unit is turned off instead, and the
                    // LUT stays zeroed from the earlier clear.
                    DisableGEunit(colorData.DisplayID, wideGamutArgs);
                }
                SetWideGamutMatrix(ref wideGamutArgs);
            }
            else
            {
                // Non-wide-gamut path: the hue/saturation CSC arguments are sent once, eCSCMode is
                // read, corrected coefficients are built into newArgs, and the arguments are sent
                // again.
                bool isColorModeOrRGB = false;
                CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS args = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS();
                {
                    args.ulDisplayID = colorData.DisplayID;
                    args.bCSCFeatureSupport = 0;
                }

                SetHueSaturationMatrix(ref args);
                // Any mode other than Rgb_Yuv is treated as RGB when hue and saturation are
                // validated.
                if (args.stConfigParams.eCSCMode != CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN.CUI_ESC_eCSC_Rgb_Yuv)
                {
                    isColorModeOrRGB = true;
                }
                ValidateAndCorrect(colorData.Hue, colorData.Saturation, isColorModeOrRGB, ref newArgs);
                EnableHueSatCSC(colorData.DisplayID, args, newArgs);
                SetHueSaturationMatrix(ref args);
            }
        }





    /// <summary>
    /// Turns wide gamut on or off for a display and returns the driver status. Any exception
    /// becomes CommandFailed and is logged.
    /// </summary>
    public NTStatus SetDisplayColorWideGamutInfo(DisplayColorData colorData)
        {
            NTStatus status;
            try
            {
                if (colorData.ColorFeatures.WideGamutEnabled)
                {
                    CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG GamutMatrix = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();

                    // If this read fails, its status is returned unchanged and nothing is written.
                    status = GetWideGamut(colorData.DisplayID, ref GamutMatrix);

                    if(status == EscapeConstants.EscapeSuccess)
                    {

                        // When the user supplies a custom CSC, the coefficients read from the
                        // driver are kept; otherwise they are recomputed from the chromaticities.
                        if (!colorData.ColorFeatures.CustomCSC)
                        {
                            CalculateCSCCoeffs(GamutMatrix);
                        }

                        EnableWGCSCBlocks(colorData.DisplayID, GamutMatrix);
                        ClearLUTCoeffs(ref GamutMatrix);
                        // The returned status comes from this final write, not from the earlier
                        // read.
                        FillLUTCoeffs(colorData.DisplayID, ref GamutMatrix , colorData.ColorGamutExpansionLevel, true);
                        status = SetWideGamutMatrix(ref GamutMatrix);
                    }
                    
                }
                else
                {
                    // Disabling sends a fresh request with only the operation, matrix type and
                    // display ID set, plus bEnable 0; no chromaticity or LUT data is included.
                    CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG GamutMatrix = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG()
                    {
                        eCSCOperationType = CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS,
                        eMatrixType = CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomWideGamutMatrixType,
                        ulDisplayID = colorData.DisplayID,
                    };
                    GamutMatrix.stCustomWGParams.bEnable = 0;
                    status = SetWideGamutMatrix(ref GamutMatrix);
                }
            }
            catch (Exception)
            {
                status = NTStatus.CommandFailed;
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("SetDisplayColorWideGamutInfo. Driver Escape Failed.", LogLevel.Error);
            }
            return status;
        }

        /// <summary>
        /// Returns true only when all eight chromaticity values (x and y for red, green, blue and
        /// white) are zero; any non-zero value gives false.
        /// </summary>
        private bool ChromaticityEnabled(CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG GamutMatrix)
        {

            if (GamutMatrix.stCustomWGParams.stChromaticityDetails.Red.usXScaledBy1024 == 0 &&
                GamutMatrix.stCustomWGParams.stChromaticityDetails.Red.usYScaledBy1024 == 0 &&
                GamutMatrix.stCustomWGParams.stChromaticityDetails.Green.usXScaledBy1024 == 0 &&
                GamutMatrix.stCustomWGParams.stChromaticityDetails.Green.usYScaledBy1024 == 0 &&
                GamutMatrix.stCustomWGParams.stChromaticityDetails.Blue.usXScaledBy1024 == 0 &&
                GamutMatrix.stCustomWGParams.stChromaticityDetails.Blue.usYScaledBy1024 == 0 &&
                GamutMatrix.stCustomWGParams.stChromaticityDetails.White.usXScaledBy1024 == 0 &&
                GamutMatrix.stCustomWGParams.stChromaticityDetails.White.usYScaledBy1024 == 0)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Takes the byte found SET_REG_VALUE bits above the bottom of the ID and reads it as the
        /// display type; all higher bits are discarded by the 0xff mask.
        /// </summary>
        private CUI_DISPLAY_TYPE DeviceIDToDisplayType(uint deviceID)
        {
            deviceID = deviceID >> SET_REG_VALUE;
            deviceID = deviceID & 0xff;
            return (CUI_DISPLAY_TYPE)(Byte)(deviceID);
        }

        /// <summary>
        /// Clears both LACE flags and then queries support only for embedded DisplayPort and MIPI
        /// panels. LACEEnabled is never set to true here.
        /// </summary>
        private void GetDisplayLACE(int displayID, ref CUI_DISPLAY_LACE dispLACE)
        {
            dispLACE.LACESupported = false;
            dispLACE.LACEEnabled = false;

            var displayType = DeviceIDToDisplayType((uint)displayID);
            if (displayType == CUI_DISPLAY_TYPE.EMBEDDED_DISPLAYPORT || displayType == CUI_DISPLAY_TYPE.LFP_MIPI)
            {
                dispLACE.LACESupported = LACESupported();
            }
        }

        /// <summary>
        /// Each output array matches its source array's length, but only the first usValidEntries
        /// values are copied and the rest stay zero. A count larger than any array throws
        /// IndexOutOfRangeException.
        /// </summary>
        private void ConvertToGCPGamma(CUI_ESC_SET_GAMMA_ARGS driverGamma, ref GCP_Gamma gamma)
        {
            gamma.Red = new uint[driverGamma.GammaData.Red.Length];
            gamma.Green = new uint[driverGamma.GammaData.Green.Length];
            gamma.Blue = new uint[driverGamma.GammaData.Blue.Length];
            gamma.usValidEntries = driverGamma.GammaData.usValidEntries;
            for (int i = 0; i < driverGamma.GammaData.usValidEntries; i++)
            {
                gamma.Red[i] = driverGamma.GammaData.Red[i];
                gamma.Green[i] = driverGamma.GammaData.Green[i];
                gamma.Blue[i] = driverGamma.GammaData.Blue[i];
            }
        }

        /// <summary>
        /// Narrows gamma values from uint to ushort, reversing ConvertToGCPGamma. The arrays are
        /// sized from gamma's own lengths, and only usValidEntries values are copied.
        /// </summary>
        private void ConvertToDriverGamma(GCP_Gamma gamma, ref CUI_ESC_SET_GAMMA_ARGS driverGamma)
        {
            driverGamma.GammaData.Red = new ushort[gamma.Red.Length];
            driverGamma.GammaData.Green = new ushort[gamma.Green.Length];
            driverGamma.GammaData.Blue = new ushort[gamma.Blue.Length];
            // The casts here are unchecked by default, so a count or value above 65535 keeps only
            // its low 16 bits.
            driverGamma.GammaData.usValidEntries = (ushort)gamma.usValidEntries;
            for (int i = 0; i < gamma.usValidEntries; i++)
            {
                driverGamma.GammaData.Red[i] = (ushort)gamma.Red[i];
                driverGamma.GammaData.Green[i] = (ushort)gamma.Green[i];
                driverGamma.GammaData.Blue[i] = (ushort)gamma.Blue[i];
            }
        }
        /// <summary>
        /// Builds the display's color feature set from several independent driver queries. A failed
        /// query leaves its flags at their defaults and the method still goes on. It also resets
        /// the shared _HueSaturationCSC field used by SetHueSaturationWG.
        /// </summary>
        public DisplayColorFeatures GetDisplayColorsFeatures(int displayID)
        {
            DisplayColorFeatures features = new DisplayColorFeatures();

            #region Gamma
            CUI_ESC_SET_GAMMA_ARGS driverGamma = new CUI_ESC_SET_GAMMA_ARGS();
            var status = GetDriverGamma(displayID, ref driverGamma);
            if (status == EscapeConstants.EscapeSuccess)
            {
                features.GammaData.LoadDefault = false;

                // LoadDefault is false only when the driver's gamma could be read and converted.
                ConvertToGCPGamma(driverGamma, ref features.GammaData);
            }
            else
            {
                //Probably default
                features.GammaData.usValidEntries = 1024;
                // The fallback table has 1024 entries per channel, all zero, and LoadDefault true
                // tells the consumer to load its own default.
                features.GammaData.Red = new uint[features.GammaData.usValidEntries];
                features.GammaData.Green = new uint[features.GammaData.usValidEntries];
                features.GammaData.Blue = new uint[features.GammaData.usValidEntries];
                features.GammaData.LoadDefault = true;
            }
            #endregion

            #region Hue Saturation Support
            // The field is replaced on every call, so SetHueSaturationWG always sees the state
            // from the most recent query.
            _HueSaturationCSC = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS();
            if (GetHueSaturation(displayID, ref _HueSaturationCSC) == EscapeConstants.EscapeSuccess &&
                _HueSaturationCSC.bCSCFeatureSupport == COMMON_ESC_IS_SUPPORTED)
            {
                features.HueSaturationSupported = true;
                if (_HueSaturationCSC.stConfigParams.eCSCMode != CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN.CUI_ESC_eCSC_Rgb_Yuv)
                {
                    features.HueSaturationConfigRGB = true;
                }

                // Wide-gamut support is only decided inside the hue/saturation branch; if the
                // hue/saturation query fails or is unsupported, the flag keeps its initial value.
                features.WideGamutSuported = false;
                if (_HueSaturationCSC.bIsWGFeatureSuported == COMMON_ESC_IS_SUPPORTED)
                {
                    features.WideGamutSuported = true;
                    CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG status_GamutMatrix = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
                    GetWideGamut(displayID, ref status_GamutMatrix);
                }
            }
            #endregion
            // Both gamut flags start false, so any failed query below reports no support.
            features.NarrowGamutSupported = false;
            features.GamutExpansionSupported = false;
            // Support gamut expansion if different parameters supported
            CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG GamutMatrix = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
            if (GetWideGamut(displayID, ref GamutMatrix) == EscapeConstants.EscapeSuccess)
            {
                if (ChromaticityEnabled(GamutMatrix))
                {
                    features.GamutExpansionSupported = false;
                }
                // This check runs after the chromaticity test, so the final
                // GamutExpansionSupported value depends only on bIsWGFeatureSuported.
                if (GamutMatrix.bIsWGFeatureSuported == COMMON_ESC_IS_SUPPORTED)
                {
                    features.GamutExpansionSupported = true;
                }
                else
                {
                    // Narrow gamut is only queried when the wide-gamut feature is not reported as
                    // supported.
                    CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG NarrowGamutMatrix = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
                    if (GetNarrowGamut(displayID, ref NarrowGamutMatrix) == EscapeConstants.EscapeSuccess)
                    {
                        // All-zero narrow-gamut chromaticities mean no narrow-gamut support.
                        if (ChromaticityEnabled(NarrowGamutMatrix))
                        {
                            features.NarrowGamutSupported = false;
                        }
                        else if (NarrowGamutMatrix.bIsWGFeatureSuported == COMMON_ESC_IS_NOT_SUPPORTED)
                        {
                            features.NarrowGamutSupported = false;
                            if (NarrowGamutMatrix.bIsNarrowGamutFeatureSuported == COMMON_ESC_IS_SUPPORTED)
                            {
                                features.NarrowGamutSupported = true;
                            }

                            // NarrowGamutEnabled is only written in this branch; in every other
                            // path it keeps the value from DisplayColorFeatures' construction.
                            features.NarrowGamutEnabled = false;
                            if (NarrowGamutMatrix.stCustomWGParams.bIsGamutExpansionEnabled == COMMON_ESC_IS_ENABLED)
                            {
                                features.NarrowGamutEnabled = true;
                            }
                        }
                        else
                        {
                            features.NarrowGamutSupported = false;
                        }
                    }
                }
            }
            #region ColorSpace
            CUI_ESC_GET_SET_COLORSPACE ColorSpace = new CUI_ESC_GET_SET_COLORSPACE();
            // ColorSpaceSupported is set true before the query and stays true even if the query
            // fails; only xvYCC or YCbCr support depends on the result.
            features.ColorSpaceSupported = true;
            if (GetColorSpace(displayID, ref ColorSpace) == EscapeConstants.EscapeSuccess)
            {
                if (ColorSpace.eColorspace == CUI_ESC_COLORSPACE_SUPPORTED.CUI_ESC_SUPPORTS_COLORSPACE_xvYCC)
                {
                    features.xvYCCSupport = true;
                }
                else if (ColorSpace.eColorspace == CUI_ESC_COLORSPACE_SUPPORTED.CUI_ESC_SUPPORTS_COLORSPACE_YCbCr)
                {
                    features.YCbCrSupport = true;
                    // The enable preference is true only when the driver reports exactly 1.
                    features.YCbCrEnablePreference = ColorSpace.bEnablePreference == 1;
                }
            }
            #endregion
           
            features.DisplayLACESupported = false;
            // LACE is only looked at for embedded DisplayPort here; MIPI panels, which
            // GetDisplayLACE also accepts, never reach it from this method.
            if (DeviceIDToDisplayType((uint)displayID) == CUI_DISPLAY_TYPE.EMBEDDED_DISPLAYPORT)
            {
                CUI_DISPLAY_LACE dispLACE = new CUI_DISPLAY_LACE();
                // The power manager is initialised before GetDisplayLACE, which calls
                // LACESupported.
                CorePowerManager.InitPowerManager();
                GetDisplayLACE(displayID, ref dispLACE);
                // Every branch shown leaves DisplayLACESupported false, and dispLACE is not copied
                // into features.
                if (PlatformCapability.ALSSensorAvailable())
                {
                    features.DisplayLACESupported = false;
                }
            }

            return features;
        }
    }
}

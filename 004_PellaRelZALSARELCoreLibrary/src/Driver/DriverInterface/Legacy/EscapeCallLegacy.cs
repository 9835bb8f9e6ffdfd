/*
 * Builds the argument structures for GetWideGamut, SetWideGamutMatrix and the other get/set calls
 * that cover gamut, hue/saturation, gamma and colour space, and reports which of those features a
 * display supports. GetDisplayColorsFeatures fills the shared _HueSaturationCSC field, which
 * SetHueSaturationWG later reads, so the query is expected to run first. The write paths read the
 * current wide-gamut arguments and rebuild four 3x3 CSC slots from the chromaticity points with
 * CalculateCSCCoeffs or CalculateCSCCoeffsEx. They then rewrite the 17-entry gamut-expansion LUT
 * with ClearLUTCoeffs, FillLUTCoeffs and ChangeWeights and send the result with
 * SetWideGamutMatrix. Two mirror-image helpers convert gamma tables between the driver's 16-bit
 * form and a 32-bit form.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using PellaRel.ZALSAREL.CoreLibrary.Common;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.ColorDataLegacy;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.DisplayDataLegacy;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native.Base;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native.Model.Feature;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native.Model.Identification;
using PellaRel.ZALSAREL.CoreLibrary.Helper.Audio;
using PellaRel.ZALSAREL.CoreLibrary.Helper.Display;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Power;
using PellaRel.ZALSAREL.CoreLibrary.Application;
using PellaRel.ZALSAREL.DisplayCoreModels.Schema.v2.IGCC;
using PellaRel.ZALSAREL.CoreLibrary.Utils;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using System.Dynamic;
using PellaRel.ZALSAREL.CoreLibrary.Escape.Command;
using PellaRel.ZALSAREL.CoreLibrary.Display.Profiling.Interface;
using PellaRel.ZALSAREL.CoreLibrary.RegistryDal;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native.Helper;
using PellaRel.ZALSAREL.CoreLibrary.UCRControler;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.ColorData;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native.Model.Feature.Display;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy
{
    public partial class EscapeCallLegacy : IEscapeInterface
    {
        /// <summary>
        /// Calculate the Custom Color Space Conversion Converstion Coeffs
        /// </summary>
        private void CalculateCSCCoeffs(CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            //Initialize for temp coeff vale
            float[,] customCscMatrix = new float[3, 3];
            float[,] NBMatrix = new float[3, 3];
            float[,] WBMatrix = new float[3, 3];
            float[,] CusWBMatrix = new float[3, 3];
            float[,] Cus709WBMatrix = new float[3, 3];

            COORDINATE rDet = new COORDINATE();
            COORDINATE gDet = new COORDINATE();
            COORDINATE bDet = new COORDINATE();
            COORDINATE wDet = new COORDINATE();

            // Chromaticity coordinates arrive as unsigned integers scaled by 1024. Dividing by
            // this float forces float division, so an x of 655 becomes 655 / 1024 ≈ 0.640 rather
            // than the integer 0.
            float tDiv = 1024;

            //Fill the determined chromaticy value in the co-ordinate calculator
            Fill_coordinate(ref rDet, CSCArgs.stCustomWGParams.stChromaticityDetails.Red.usXScaledBy1024 / tDiv, CSCArgs.stCustomWGParams.stChromaticityDetails.Red.usYScaledBy1024 / tDiv);
            Fill_coordinate(ref gDet, CSCArgs.stCustomWGParams.stChromaticityDetails.Green.usXScaledBy1024 / tDiv, CSCArgs.stCustomWGParams.stChromaticityDetails.Green.usYScaledBy1024 / tDiv);
            Fill_coordinate(ref bDet, CSCArgs.stCustomWGParams.stChromaticityDetails.Blue.usXScaledBy1024 / tDiv, CSCArgs.stCustomWGParams.stChromaticityDetails.Blue.usYScaledBy1024 / tDiv);
            Fill_coordinate(ref wDet, CSCArgs.stCustomWGParams.stChromaticityDetails.White.usXScaledBy1024 / tDiv, CSCArgs.stCustomWGParams.stChromaticityDetails.White.usYScaledBy1024 / tDiv);

            // If any red, green or blue coordinate is at or below zero, the calculation is skipped
            // and only an error is logged, so the coefficient array stays as received. The white
            // point is not part of this check.
            if ((rDet.x <= 0) || (rDet.y <= 0) || (gDet.x <= 0) || (gDet.y <= 0) || (bDet.x <= 0) || (bDet.y <= 0))
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"CalculateCSCCoeffs. Color is all 0.", LogLevel.Error);
            }
            else
            {
                //Calcuate the Custom CSC Coeffs
                ComputeRGB_XYZTransformation(rDet, gDet, bDet, wDet, ref NBMatrix, ref WBMatrix);

                // WBMatrix from the previous call is multiplied by the XYZ_709SOURCEGAMUT
                // constant. The result is the custom gamut matrix that every slot below is built
                // from.
                matrixmult_3x3(WBMatrix, XYZ_709SOURCEGAMUT, ref CusWBMatrix);

                // flCSCCoefecients is treated as consecutive 3x3 slots of nine floats. BlockCopy
                // counts bytes, so slot n starts at n * 9 * sizeof(float); here that is 1 * 9 * 4
                // = 36 bytes. The 2D source array is copied in row-major order.
                int fromIndex = 1 * 9;
                Buffer.BlockCopy(CusWBMatrix, 0, CSCArgs.stCustomWGParams.flCSCCoefecients, fromIndex * sizeof(float), sizeof(float) * 9);

                //Set the Nominal Matrix
                fromIndex = 0 * 9;

                // Slot 0 receives the same custom matrix as slot 1, so both of these slots carry
                // identical coefficients.
                Buffer.BlockCopy(CusWBMatrix, 0, CSCArgs.stCustomWGParams.flCSCCoefecients, fromIndex * sizeof(float), sizeof(float) * 9);

                //Set the Full Range Multiplied with BT.709.
                matrixmult_3x3(CusWBMatrix, YUV_To_RGB_709, ref Cus709WBMatrix);
                // Slot 3 (byte 108) holds the custom matrix multiplied by YUV_To_RGB_709, and slot
                // 2 (byte 72) below holds it multiplied by YUV_To_RGB_601. The slots do not
                // overlap, so the write order does not matter, but the array must hold at least 36
                // floats.
                fromIndex = 3 * 9;

                Buffer.BlockCopy(Cus709WBMatrix, 0, CSCArgs.stCustomWGParams.flCSCCoefecients, fromIndex * sizeof(float), sizeof(float) * 9);

                //Set the Full Range Multiplied with BT.601.
                matrixmult_3x3(CusWBMatrix, YUV_To_RGB_601, ref customCscMatrix);
                fromIndex = 2 * 9;
                Buffer.BlockCopy(customCscMatrix, 0, CSCArgs.stCustomWGParams.flCSCCoefecients, fromIndex * sizeof(float), sizeof(float) * 9);
            }
        }

        /// <summary>
        /// Calculate the Custom Color Space Conversion Converstion Coeffs
        /// </summary>
        private void CalculateCSCCoeffsEx(ref CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG WGArgs, CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS HueSaturationArgs)
        {
            // Performs the same computation as CalculateCSCCoeffs, but writes through the ref
            // argument and gives each slot offset directly in bytes. The offsets are 9 * 4 = 36
            // for slot 1, 0 for slot 0, 27 * 4 = 108 for slot 3 and 18 * 4 = 72 for slot 2.
            float tDiv = 1024;

            //Initialize for temp coeff vale
            float[,] NBMatrix = new float[3, 3];
            float[,] WBMatrix = new float[3, 3];
            float[,] CusWBMatrix = new float[3, 3];
            float[,] Cus709WBMatrix = new float[3, 3];
            float[,] sixInX2 = new float[3, 3];

            COORDINATE rDet = new COORDINATE();
            COORDINATE gDet = new COORDINATE();
            COORDINATE bDet = new COORDINATE();
            COORDINATE wDet = new COORDINATE();

            Fill_coordinate(ref rDet, WGArgs.stCustomWGParams.stChromaticityDetails.Red.usXScaledBy1024 / tDiv, WGArgs.stCustomWGParams.stChromaticityDetails.Red.usYScaledBy1024 / tDiv);
            Fill_coordinate(ref gDet, WGArgs.stCustomWGParams.stChromaticityDetails.Green.usXScaledBy1024 / tDiv, WGArgs.stCustomWGParams.stChromaticityDetails.Green.usYScaledBy1024 / tDiv);
            Fill_coordinate(ref bDet, WGArgs.stCustomWGParams.stChromaticityDetails.Blue.usXScaledBy1024 / tDiv, WGArgs.stCustomWGParams.stChromaticityDetails.Blue.usYScaledBy1024 / tDiv);
            Fill_coordinate(ref wDet, WGArgs.stCustomWGParams.stChromaticityDetails.White.usXScaledBy1024 / tDiv, WGArgs.stCustomWGParams.stChromaticityDetails.White.usYScaledBy1024 / tDiv);

            // Applies the same guard as the first calculator: a non-positive primary coordinate
            // leaves WGArgs unchanged apart from the logged error. The caller still goes on to
            // enable and send it.
            if ((rDet.x <= 0) || (rDet.y <= 0) || (gDet.x <= 0) || (gDet.y <= 0) || (bDet.x <= 0) || (bDet.y <= 0))
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"CalculateCSCCoeffsEx. Color is all 0.", LogLevel.Error);
            }
            else
            {
                //Calcuate the Custom CSC Coeffs
                ComputeRGB_XYZTransformation(rDet, gDet, bDet, wDet, ref NBMatrix, ref WBMatrix);

                matrixmult_3x3(WBMatrix, XYZ_709SOURCEGAMUT, ref CusWBMatrix);

                int fromIndex = 9 * sizeof(float);
                Buffer.BlockCopy(CusWBMatrix, 0, WGArgs.stCustomWGParams.flCSCCoefecients, fromIndex, sizeof(float) * 9);

                //Set the Nominal Matrix
                fromIndex = 0;

                Buffer.BlockCopy(CusWBMatrix, 0, WGArgs.stCustomWGParams.flCSCCoefecients, fromIndex, sizeof(float) * 9);

                //Set the 709SourceGamutCSC
                matrixmult_3x3(CusWBMatrix, YUV_To_RGB_709, ref Cus709WBMatrix);
                fromIndex = 27 * sizeof(float);

                Buffer.BlockCopy(Cus709WBMatrix, 0, WGArgs.stCustomWGParams.flCSCCoefecients, fromIndex, sizeof(float) * 9);

                //Set the 6in10FrameBufferCSC
                matrixmult_3x3(CusWBMatrix, YUV_To_RGB_601, ref sixInX2);
                fromIndex = 18 * sizeof(float);
                Buffer.BlockCopy(sixInX2, 0, WGArgs.stCustomWGParams.flCSCCoefecients, fromIndex, sizeof(float) * 9);
            }
        }

        /// <summary>
        /// Zeroes the 17 gamut-expansion LUT entries so that FillLUTCoeffs, which writes only some
        /// indices for several levels, starts from zero. The CSC coefficients are not touched, and
        /// the LUT array must already exist with at least 17 entries.
        /// </summary>
        private void ClearLUTCoeffs( ref CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs)
        {
            for (int i = 0; i < 17; ++i)
            {
                CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = 0;
            }
        }

        /// <summary>
        /// Change the Weights
        /// </summary>
        private void ChangeWeights(ref CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs, Single fHue, Single fSaturation)
        {
            // Hue is folded so that its distance from 0 degrees counts (270 becomes 90) and is
            // then divided by 180; the magnitude of saturation is divided by 100. The larger part,
            // times 32, is subtracted from every LUT entry, and results below zero are clamped to
            // 0. Example: hue 270 and saturation -40 give max(0.5, 0.4) * 32 = 16, so an entry of
            // 32 becomes 16 and 9.6 becomes 0. Because FillLUTCoeffs never writes more than 32, a
            // saturation magnitude above 100 clears the whole table.
            double dHuePart = fHue;

            if (fHue >= 180)
            {
                dHuePart = 360 - dHuePart;
            }

            // normalize the Hue Val
            dHuePart /= (180); //Normalized the value
            double dSaturationPart = Math.Abs(fSaturation) / ((100));

            double dWeightPart = Math.Max(dHuePart, dSaturationPart);
            double fMaxCSCValue = dWeightPart * 32;

            for (int i = 0; i < 17; ++i)
            {
                float tLutValue = CSCArgs.stCustomWGParams.flGELUTCoefficients[i];
                tLutValue -= (float)(fMaxCSCValue);
                if (tLutValue < 0)
                {
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = 0;
                }
                else
                {
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = tLutValue;
                }
            }
        }

        /// <summary>
        /// Fill LUTCoeffs
        /// </summary>
        private void FillLUTCoeffs(Int32 displayID, ref CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG CSCArgs, int gamutExpansionLevel, bool bflag)
        {
            // Levels are switch values starting at 0. Level 1 leaves the LUT as already set (all
            // zero after ClearLUTCoeffs), and levels 2 and 3 ramp indices 6..16 up to 32 in steps
            // of 3.2 and 6.4. Level 4 also sets indices 0..5 to 9.6, and level 5 fills all 17
            // entries with 32; indices a case does not name keep their previous value. Any other
            // level, including 0, only logs an error, yet the header fields below are still set
            // with the unit enabled.
            switch (gamutExpansionLevel)
            {
                case 2: //Level 3
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[6] = 3.2f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[7] = 6.4f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[8] = 9.6f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[9] = 12.8f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[10] = 16f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[11] = 19.2f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[12] = 22.4f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[13] = 25.6f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[14] = 28.8f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[15] = 32;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[16] = 32;
                    break;

                case 3: //Level 4
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[6] = 6.4f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[7] = 12.8f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[8] = 19.2f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[9] = 25.6f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[10] = 32;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[11] = 32;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[12] = 32;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[13] = 32;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[14] = 32;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[15] = 32;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[16] = 32;
                    break;

                case 4: //Level 5
                    for (int i = 0; i < 6 && i < 17; ++i)
                    {
                        CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = 9.6f;
                    }
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[6] = 14.4f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[7] = 19.2f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[8] = 24f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[9] = 28.8f;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[10] = 32;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[11] = 32;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[12] = 32;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[13] = 32;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[14] = 32;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[15] = 32;
                    CSCArgs.stCustomWGParams.flGELUTCoefficients[16] = 32;
                    break;

                case 5: // set LUT values to 32
                    {
                        for (int i = 0; i < 17; ++i)
                        {
                            CSCArgs.stCustomWGParams.flGELUTCoefficients[i] = 32.0f;
                        }

                        // With bflag false, level 5 also writes an identity matrix into slot 1
                        // (floats 9..17, with ones at 9, 13 and 17), replacing what
                        // CalculateCSCCoeffs placed there. Both calls in this file pass true, so
                        // this branch does not run from here.
                        if (bflag != true)
                        {
                            int toIndex = 9;
                            for (int i = 0; i < 9; ++i)
                            {
                                CSCArgs.stCustomWGParams.flCSCCoefecients[toIndex + i] = 0;
                            }

                            CSCArgs.stCustomWGParams.flCSCCoefecients[toIndex] = 1;
                            CSCArgs.stCustomWGParams.flCSCCoefecients[toIndex + 4] = 1;
                            CSCArgs.stCustomWGParams.flCSCCoefecients[toIndex + 8] = 1;
                        }
                        break;
                    }

                case 1: //Level 2
                    break;

                default:
                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"FillLUTCoeffs. default case - due to invalid paramater.", LogLevel.Error);
                    break;
            }

            // These fields are set on every path, including the logged default. The request is a
            // custom gamut LUT set for the desktop of displayID, with both gamut expansion and the
            // block enabled.
            CSCArgs.eCSCOperationType = CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
            CSCArgs.eMatrixType = CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomGamutLUTMatrix;
            CSCArgs.stCustomWGParams.eFlag = CUI_ESC_CSC_CUSTOM_FLAG_EN.CUI_ESC_eEnCustomCSCForDesktop;
            CSCArgs.ulDisplayID = displayID;
            CSCArgs.stCustomWGParams.bEnableGamutExpansion = 1;
            CSCArgs.stCustomWGParams.bEnable = 1;
        }

        /// <summary>
        /// Sets the Hue and Saturation using IGFX specific methods
        /// </summary>
        public void SetHueSaturationWG(DisplayColorData colorData)
        {
            // outputMatrix is used only by the non-wide-gamut branch, where ValidateAndCorrect
            // receives it by ref.
            float[] outputMatrix = new float[9];
            if (colorData.ColorFeatures.WideGamutSuported)
            {
                // Setting HueSat with DP - ParasolV2
                var csc = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
                csc.ulDisplayID = colorData.DisplayID;
                // The current wide-gamut state is read first, so fields this method does not
                // rewrite come from the driver. These include the chromaticity points used by
                // CalculateCSCCoeffsEx.
                GetWideGamutMatrix(ref csc);
                // _HueSaturationCSC is filled by GetDisplayColorsFeatures. If that method has not
                // run, the coefficient array may be null, so an empty nine-float array is
                // substituted.
                _HueSaturationCSC.stConfigParams.flCSCCoefecients = _HueSaturationCSC.stConfigParams.flCSCCoefecients ?? new Single[9];

                // The order matters: the LUT is cleared before the CSC recompute and before
                // FillLUTCoeffs. ChangeWeights must come after FillLUTCoeffs because it subtracts
                // from the filled values.
                ClearLUTCoeffs(ref csc);
                CalculateCSCCoeffsEx(ref csc, _HueSaturationCSC);
                EnableCSCBlocks((int)colorData.DisplayID, csc);

                if (colorData.ColorFeatures.GamutExpansionSupported)
                {
                    FillLUTCoeffs((int)colorData.DisplayID, ref csc, colorData.ColorGamutExpansionLevel, true);
                    ChangeWeights(ref csc, colorData.Hue, colorData.Saturation);
                }
                else
                {
                    // Without gamut expansion support, the LUT stays as cleared above, and
                    // DisableGEunit is called with csc in place of the fill and weighting steps.
                    DisableGEunit((int)colorData.DisplayID, csc);
                }

                SetWideGamutMatrix(ref csc);
            }
            else
            {
                // Setting HueSat with HDMI
                bool isYUV = false;

                // SetHueSaturationMatrix first receives hueSatArgs by ref, and its eCSCMode is
                // read afterwards. Any mode other than CUI_ESC_eCSC_Rgb_Yuv sets isYUV.
                var hueSatArgs = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS { ulDisplayID = colorData.DisplayID, bCSCFeatureSupport = 0 };
                SetHueSaturationMatrix(ref hueSatArgs);

                if (hueSatArgs.stConfigParams.eCSCMode != CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN.CUI_ESC_eCSC_Rgb_Yuv)
                {
                    isYUV = true;
                }

                // ValidateAndCorrect gets hue, saturation and the format flag and writes
                // outputMatrix by ref. EnableHueSatCSC then receives that matrix with hueSatArgs
                // before the second SetHueSaturationMatrix call.
                ValidateAndCorrect(colorData.Hue, colorData.Saturation, isYUV, ref outputMatrix);

                EnableHueSatCSC(colorData.DisplayID, hueSatArgs, outputMatrix);

                SetHueSaturationMatrix(ref hueSatArgs);
            }
        }

        public NTStatus SetDisplayColorWideGamutInfo(DisplayColorData colorData)
        {
            // The status is StatusSuccess only if the calls on the taken path succeed. A failed
            // GetWideGamut is returned as is and nothing is sent, and any exception becomes
            // CommandFailed with a log line.
            NTStatus status = NTStatus.StatusSuccess;

            try
            {
                if (colorData.ColorFeatures.WideGamutEnabled)
                {
                    var parameters = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
                    status = GetWideGamut(colorData.DisplayID, ref parameters);

                    if (status == NTStatus.StatusSuccess)
                    {
                        // When the display uses a custom CSC, the coefficients read from the
                        // driver are kept. Otherwise they are recomputed from the chromaticity
                        // points in parameters.
                        if (!colorData.ColorFeatures.CustomCSC)
                        {
                            CalculateCSCCoeffs(parameters);
                        }

                        EnableWGCSCBlocks((int)colorData.DisplayID, parameters);
                        ClearLUTCoeffs(ref parameters);
                        // ClearLUTCoeffs runs before FillLUTCoeffs here, so the expansion level
                        // alone decides the LUT; no hue/saturation weighting is applied on this
                        // path.
                        FillLUTCoeffs((int)colorData.DisplayID, ref parameters, colorData.ColorGamutExpansionLevel, true);

                        status = SetWideGamutMatrix(ref parameters);
                    }
                }
                else
                {
                    // Disabling sends a fresh argument block with bEnable = 0 and the custom
                    // wide-gamut matrix type. All other fields keep their default values.
                    CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG wgArg = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG
                    {
                        eCSCOperationType = CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS,
                        eMatrixType = CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomWideGamutMatrixType,
                        ulDisplayID = colorData.DisplayID
                    };

                    wgArg.stCustomWGParams.bEnable = 0;
                    status = SetWideGamutMatrix(ref wgArg);
                }
            }
            catch (Exception)
            {
                status = NTStatus.CommandFailed;
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"SetDisplayColorWideGamutInfo. Driver Escape Failed.", LogLevel.Error);
            }

            return status;
        }
        /// <summary>
        /// Returns true only when all eight scaled chromaticity coordinates are zero; a single
        /// non-zero coordinate gives false.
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
        /// Shifts the ID right by SET_REG_VALUE bits, keeps the low byte and casts it to
        /// CUI_DISPLAY_TYPE. Any bits above that byte are discarded.
        /// </summary>
        private CUI_DISPLAY_TYPE DeviceIDToDisplayType(UInt32 deviceID)
        {
            deviceID >>= SET_REG_VALUE;
            deviceID &= 0xFF;
            return (CUI_DISPLAY_TYPE)(Byte)deviceID;
        }

        /// <summary>
        /// LACEEnabled is left false in every case. LACESupported is queried only for embedded
        /// DisplayPort and MIPI panels and stays false for every other display type.
        /// </summary>
        private void GetDisplayLACE(Int32 displayID, ref CUI_DISPLAY_LACE dispLACE)
        {
            dispLACE.LACESupported = false;
            dispLACE.LACEEnabled = false;

            CUI_DISPLAY_TYPE valDisplayType = DeviceIDToDisplayType((UInt32)displayID);

            if (valDisplayType == CUI_DISPLAY_TYPE.EMBEDDED_DISPLAYPORT || valDisplayType == CUI_DISPLAY_TYPE.LFP_MIPI)
            {
                dispLACE.LACESupported = LACESupported();
            }
        }

        /// <summary>
        /// The output arrays take the full lengths of the driver arrays, but only the first
        /// usValidEntries are copied, leaving the rest zero. A usValidEntries larger than any array
        /// length throws IndexOutOfRangeException.
        /// </summary>
        private void ConvertToGCPGamma(CUI_ESC_SET_GAMMA_ARGS driverGamma, ref GCP_Gamma gamma)
        {
            gamma.Red = new UInt32[driverGamma.GammaData.Red.Length];
            gamma.Green = new UInt32[driverGamma.GammaData.Green.Length];
            gamma.Blue = new UInt32[driverGamma.GammaData.Blue.Length];

            gamma.usValidEntries = driverGamma.GammaData.usValidEntries;

            for (int i = 0; i < driverGamma.GammaData.usValidEntries; ++i)
            {
                gamma.Red[i] = driverGamma.GammaData.Red[i];
                gamma.Green[i] = driverGamma.GammaData.Green[i];
                gamma.Blue[i] = driverGamma.GammaData.Blue[i];
            }
        }

        /// <summary>
        /// Mirror of ConvertToGCPGamma. Each 32-bit entry is cast to UInt16, which in the default
        /// unchecked context keeps only the low 16 bits, so 70000 becomes 4464.
        /// </summary>
        private void ConvertToDriverGamma(GCP_Gamma gamma, ref CUI_ESC_SET_GAMMA_ARGS driverGamma)
        {
            driverGamma.GammaData.Red = new UInt16[gamma.Red.Length];
            driverGamma.GammaData.Green = new UInt16[gamma.Green.Length];
            driverGamma.GammaData.Blue = new UInt16[gamma.Blue.Length];

            driverGamma.GammaData.usValidEntries = (UInt16)gamma.usValidEntries;

            for (int i = 0; i < gamma.usValidEntries; ++i)
            {
                driverGamma.GammaData.Red[i] = (UInt16)gamma.Red[i];
                driverGamma.GammaData.Green[i] = (UInt16)gamma.Green[i];
                driverGamma.GammaData.Blue[i] = (UInt16)gamma.Blue[i];
            }
        }

        public DisplayColorFeatures GetDisplayColorsFeatures(int displayID)
        {
            DisplayColorFeatures features = new DisplayColorFeatures();
            CUI_ESC_SET_GAMMA_ARGS gamma = new CUI_ESC_SET_GAMMA_ARGS();

            // When the gamma read fails, a zeroed 1024-entry table with LoadDefault set stands in
            // for the driver data.
            NTStatus status = GetDriverGamma(displayID, ref gamma);

            if (status == NTStatus.StatusSuccess)
            {
                features.GammaData.LoadDefault = false;
                ConvertToGCPGamma(gamma, ref features.GammaData);
            }
            else
            {
                features.GammaData.usValidEntries = 1024;
                features.GammaData.Red = new UInt32[features.GammaData.usValidEntries];
                features.GammaData.Green = new UInt32[features.GammaData.usValidEntries];
                features.GammaData.Blue = new UInt32[features.GammaData.usValidEntries];
                features.GammaData.LoadDefault = true;
            }

            // This field is shared with SetHueSaturationWG, which reads its coefficient array.
            // This method is therefore expected to run before any hue/saturation write for the
            // display.
            _HueSaturationCSC = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS();
            status = GetHueSaturation(displayID, ref _HueSaturationCSC);

            // Hue/saturation and wide-gamut support are reported only when the read succeeds and
            // bCSCFeatureSupport is 1. HueSaturationConfigRGB is set for every mode other than
            // CUI_ESC_eCSC_Rgb_Yuv.
            if (status == NTStatus.StatusSuccess && _HueSaturationCSC.bCSCFeatureSupport == 1)
            {
                features.HueSaturationSupported = true;

                if (_HueSaturationCSC.stConfigParams.eCSCMode != CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN.CUI_ESC_eCSC_Rgb_Yuv)
                {
                    features.HueSaturationConfigRGB = true;
                }

                features.WideGamutSuported = false;

                if (_HueSaturationCSC.bIsWGFeatureSuported == 1)
                {
                    features.WideGamutSuported = true;
                    CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG param = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
                    GetWideGamut(displayID, ref param);
                }
            }

            features.NarrowGamutSupported = false;
            features.GamutExpansionSupported = false;

            // The gamut flags are reset and then decided from a second wide-gamut read.
            // GamutExpansionSupported ends true only when bIsWGFeatureSuported is 1, and the
            // narrow-gamut query runs only when it is not.
            CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG wgParam = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
            status = GetWideGamut(displayID, ref wgParam);

            if (status == NTStatus.StatusSuccess)
            {
                if (ChromaticityEnabled(wgParam))
                {
                    features.GamutExpansionSupported = false;
                }

                if (wgParam.bIsWGFeatureSuported == 1)
                {
                    features.GamutExpansionSupported = true;
                }
                else
                {
                    var wgArgs = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG();
                    status = GetNarrowGamut(displayID, ref wgArgs);

                    // NarrowGamutSupported becomes true only when chromaticity data is present,
                    // the wide-gamut flag is 0 and bIsNarrowGamutFeatureSuported is 1.
                    // NarrowGamutEnabled follows bIsGamutExpansionEnabled on that path and is
                    // otherwise left unchanged.
                    if (status == NTStatus.StatusSuccess)
                    {
                        if (ChromaticityEnabled(wgArgs))
                        {
                            features.NarrowGamutSupported = false;
                        }
                        else if (wgArgs.bIsWGFeatureSuported == 0)
                        {
                            features.NarrowGamutSupported = false;

                            if (wgArgs.bIsNarrowGamutFeatureSuported == 1)
                            {
                                features.NarrowGamutSupported = true;
                            }

                            features.NarrowGamutEnabled = false;
                            if (wgArgs.stCustomWGParams.bIsGamutExpansionEnabled == 1)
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

            {
                // Get ColorSpace features

                CUI_ESC_GET_SET_COLORSPACE param = new CUI_ESC_GET_SET_COLORSPACE();
                // ColorSpaceSupported is set before the query and stays true even if GetColorSpace
                // fails. Only one eColorspace value can match, so xvYCC and YCbCr support are
                // never both set here.
                features.ColorSpaceSupported = true;

                status = GetColorSpace(displayID, ref param);

                if (status == NTStatus.StatusSuccess)
                {
                    if (param.eColorspace == CUI_ESC_COLORSPACE_SUPPORTED.CUI_ESC_SUPPORTS_COLORSPACE_xvYCC)
                    {
                        features.xvYCCSupport = true;
                    }
                    else if (param.eColorspace == CUI_ESC_COLORSPACE_SUPPORTED.CUI_ESC_SUPPORTS_COLORSPACE_YCbCr)
                    {
                        features.YCbCrSupport = true;
                    }
                }
            }

            {
                // LACE is examined only for embedded DisplayPort IDs, and
                // CorePowerManager.InitPowerManager runs before GetDisplayLACE.
                // DisplayLACESupported is false on every path through this block.
                features.DisplayLACESupported = false;
                CUI_DISPLAY_TYPE valDisplayType = DeviceIDToDisplayType((UInt32)displayID);

                if (valDisplayType == CUI_DISPLAY_TYPE.EMBEDDED_DISPLAYPORT)
                {
                    CUI_DISPLAY_LACE dispLACE = new CUI_DISPLAY_LACE();
                    CorePowerManager.InitPowerManager();
                    GetDisplayLACE(displayID, ref dispLACE);

                    if (PlatformCapability.ALSSensorAvailable())
                    {
                        features.DisplayLACESupported = false;
                    }
                }
            }

            return features;
        }
    }
}

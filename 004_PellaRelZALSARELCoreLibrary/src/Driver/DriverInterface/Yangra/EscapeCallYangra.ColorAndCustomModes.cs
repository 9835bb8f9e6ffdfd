/*
 * Carries display escape requests for this platform: color model queries and changes, custom
 * resolutions, 3D global settings and display sharpness. Most operations build an argument struct,
 * take a header for the escape code from GetDisplayHeader and send both with InvokeDriverEscape on
 * AdapterID. Custom modes carry a variable number of entries, so they pack the argument struct
 * followed by source-mode structs into one byte buffer and send it through GetRawData. The color
 * helpers convert gamma tables between 16-bit and 8.24 fixed point and build 3x3 hue/saturation
 * matrices. 3D settings live as the binary registry values Global and GlobalN, which
 * ProcessMismatch keeps equal.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
    using Microsoft.Win32;
    using PellaRel.ZALSAREL.CoreLibrary.D3D;
    using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;
    using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
    using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
    using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
    using PellaRel.ZALSAREL.CoreLibrary.Logging;
    using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
    using PellaRel.ZALSAREL.CoreLibrary.Registry;
    using System;
    using System.Runtime.InteropServices;
    using static PellaRel.ZALSAREL.CoreLibrary.D3D.Model.D3D_AIL;
    using static PellaRel.ZALSAREL.CoreLibrary.Display.Model.EnumUtils;
    using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model.ColorCorrectionDataYangra;
    using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model.ColorDataYangra;
    using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model.DD_ESCAPE_FUNC;
    using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model.DisplayDataYangra;
    using static PellaRel.ZALSAREL.CoreLibrary.Driver.Native.NativeMethods;

    /// <summary>
    /// EscapeCallYangra class
    /// Contains all methods and properties related to escapes for platform Yangra
    /// </summary>
    public partial class EscapeCallYangra : IEscapeInterface
    {
        #region IEscapeInterface Implementation

        /// <summary>
        /// To check the YCbCr particular display
        /// </summary>
        /// <param name="displayID">The display identifier.</param>
        /// <returns>Returns the YCbCr to the client/caller</returns>
        public bool GetYCbCr(int displayID)
        {
            // Only the three YCbCr models 601, 709 and 2020 count here; YCBCR_P3, UNKNOWN and
            // every RGB model give false.
            bool YCbCr = false;
            // Returns UNKNOWN when the display lacks YCbCr support or the query fails, so those
            // cases also end as false.
            DD_CUI_ESC_COLOR_MODEL colorMode = this.GetCOLORMETRYInfo(displayID);
            if (colorMode == DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_601 || colorMode == DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_709
                || colorMode == DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_2020)
            {
                YCbCr = true;
            }

            return YCbCr;
        }

        public NTStatus SetColorAccuracyValue(DisplayColorData dispColorData)
        {
            // Returns NotSupported without contacting the driver.
            return NTStatus.NotSupported;
        }

        /// <summary>
        /// Sets the hue, saturation and WideGammut values to the driver, So that it can apply the color value
        /// </summary>
        /// <param name="colorData">The color data.</param>
        public void SetHueSaturationWG(DisplayColorData colorData)
        {

        }

        public bool GetColorAccuracyValue(int displayID)
        {
            // Always false; no driver query is made.
            return false;
        }

        #endregion // IEscapeInterface Implementation

        #region Helper Methods

        /// <summary>
        /// To get the YCbCr info
        /// </summary>
        /// <param name="displayID">The display identifier.</param>
        /// <returns>Returns the YCbCr info to the caller</returns>
        private DD_CUI_ESC_COLOR_MODEL GetCOLORMETRYInfo(int displayID)
        {
            // The display's feature flags decide whether the color-model escape is sent at all.
            DD_CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS displayDeviceInfo = GetDisplayDeviceInfo(displayID);
            // A zero YCbCrCSCSupport flag skips the escape and falls through to UNKNOWN.
            if (displayDeviceInfo.DispFtrSupport.YCbCrCSCSupport != 0)
            {
                DD_CUI_ESC_GET_SET_COLOR_MODEL_ARGS yCbCrArg = new DD_CUI_ESC_GET_SET_COLOR_MODEL_ARGS()
                {
                    Operation = DD_CUI_ESC_COLOR_OPERATION.DD_CUI_ESC_COLOR_OPERATION_GET,
                    TargetID = displayID
                };

                // The GET request shares the DD_ESC_GET_SET_COLOR_MODEL escape with
                // SetCOLORIMETRYInfo; only Operation tells them apart.
                GFX_ESCAPE_HEADER version = this.GetDisplayHeader(DD_ESC_GET_SET_COLOR_MODEL);
                // The driver writes the current model back into yCbCrArg through the ref argument.
                NTStatus status = DriverInterface<DD_CUI_ESC_GET_SET_COLOR_MODEL_ARGS>.InvokeDriverEscape(this.AdapterID, version, ref yCbCrArg, false);
                if (status == NTStatus.Success)
                {
                    return yCbCrArg.ColorModel;
                }
            }

            // Used both for unsupported displays and for any failed escape status, so callers
            // cannot tell the two apart.
            return DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_UNKNOWN;
        }

        /// <summary>
        /// To check whether hue saturation supported or not
        /// </summary>
        /// <param name="value">Color model value</param>
        /// <returns>Returns true if supported. Else false</returns>
        private bool HueSaurationSupported(int value)
        {
            // True for the four RGB models BT2020, sRGB, scRGB and P3; every YCbCr model and
            // UNKNOWN give false.
            if (value == (int)DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_BT2020_RGB
                || value == (int)DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_S_RGB
                || value == (int)DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_SCRGB
                || value == (int)DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_P3_RGB)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// To check whether YcBCr supported or not
        /// </summary>
        /// <param name="value">COlorModel value</param>
        /// <returns>Returns true if supported. Else false</returns>
        private bool YcBCrSupported(int value)
        {
            // Takes the raw int so callers can pass a stored color model value; four YCbCr models,
            // P3 included, give true.
            switch (value)
            {
                case (int)DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_601:
                case (int)DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_709:
                case (int)DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_2020:
                case (int)DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_P3:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// To Set the CO-Metry Info
        /// </summary>
        /// <param name="displayID">The displayID</param>
        /// <param name="YCbCrValue">The YCbCrValue</param>
        /// <returns>Returns driver status to the caller</returns>
        private NTStatus SetCOLORIMETRYInfo(int displayID, bool YCbCrValue)
        {
            // The flag picks only between two models: true requests YCBCR_709 and false requests
            // S_RGB, so 601, 2020 and P3 are never set here.
            DD_CUI_ESC_GET_SET_COLOR_MODEL_ARGS yCbCrArg = new DD_CUI_ESC_GET_SET_COLOR_MODEL_ARGS()
            {
                Operation = DD_CUI_ESC_COLOR_OPERATION.DD_CUI_ESC_COLOR_OPERATION_SET,
                TargetID = displayID,
                ColorModel = YCbCrValue ? DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_YCBCR_709 : DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_S_RGB
            };

            GFX_ESCAPE_HEADER version = this.GetDisplayHeader(DD_ESC_GET_SET_COLOR_MODEL);
            NTStatus status = DriverInterface<DD_CUI_ESC_GET_SET_COLOR_MODEL_ARGS>.InvokeDriverEscape(this.AdapterID, version, ref yCbCrArg, false);
            // The raw escape status is returned as is; no check is made that the driver applied
            // the model.
            return status;
        }

        /// <summary>
        /// To convert to 8.24 bit
        /// </summary>
        /// <param name="usValue">The value</param>
        /// <returns>Returns the 8.24 bit value</returns>
        private uint CONVERT_16BIT_TO_8_24BIT(uint usValue)
        {
            // Checked makes an out-of-range result throw OverflowException instead of wrapping.
            checked
            {
                // Divides by MAX_16BIT_VALUE to get a fraction of full scale, then multiplies by
                // 0x1000000, which is 1.0 in 8.24 fixed point.
                return (uint)(((usValue) / MAX_16BIT_VALUE) * 0x1000000);
            }
        }

        /// <summary>
        /// To Convert to GCP gamma
        /// </summary>
        /// <param name="driverGamma">The driverGamma data</param>
        /// <param name="gamma">The Gamma data</param>
        private void ConvertToGCPGamma(DD_CUI_ESC_GET_SET_GAMMA_ARGS driverGamma, ref GCP_Gamma gamma)
        {
            // Arrays take the full LUT length, but only the first NumSamples entries are filled;
            // the rest stay 0.
            gamma.Red = new uint[driverGamma.PipeLUTParams.LUTData.Length];
            gamma.Green = new uint[driverGamma.PipeLUTParams.LUTData.Length];
            gamma.Blue = new uint[driverGamma.PipeLUTParams.LUTData.Length];
            // usValidEntries tells later readers, such as ConvertToDriverGamma, how many entries
            // hold data.
            gamma.usValidEntries = driverGamma.PipeLUTParams.NumSamples;
            checked
            {
                // NumSamples must not exceed LUTData.Length, or the indexing throws.
                for (int j = 0; j < driverGamma.PipeLUTParams.NumSamples; j++)
                {
                    // Reverses the 8.24 scaling: for example 0x800000 / 0x1000000 = 0.5, which
                    // gives half of MAX_16BIT_VALUE; the double division keeps the fraction before
                    // the scale-up.
                    gamma.Blue[j] = (uint)((driverGamma.PipeLUTParams.LUTData[j].Blue / (double)(0x1000000)) * MAX_16BIT_VALUE);
                    gamma.Red[j] = (uint)((driverGamma.PipeLUTParams.LUTData[j].Red / (double)(0x1000000)) * MAX_16BIT_VALUE);
                    gamma.Green[j] = (uint)((driverGamma.PipeLUTParams.LUTData[j].Green / (double)(0x1000000)) * MAX_16BIT_VALUE);
                }
            }
        }

        /// <summary>
        /// To convert the Driver Gamma
        /// </summary>
        /// <param name="gamma">The Gamma</param>
        /// <param name="driverGamma">The Driver Gamma</param>
        private void ConvertToDriverGamma(GCP_Gamma gamma, ref DD_CUI_ESC_GET_SET_GAMMA_ARGS driverGamma)
        {
            // The LUT is sized from gamma.Red; Green and Blue must be at least usValidEntries
            // long, or the loop throws.
            driverGamma.PipeLUTParams.LUTData = new DD_CUI_ESC_RGB_DDU8_24[gamma.Red.Length];

            checked
            {
                // Only usValidEntries entries are converted and the rest stay zero;
                // PipeLUTParams.NumSamples is not set here, so the caller's value is kept.
                for (int j = 0; j < gamma.usValidEntries; j++)
                {
                    driverGamma.PipeLUTParams.LUTData[j].Red = CONVERT_16BIT_TO_8_24BIT(gamma.Red[j]);
                    driverGamma.PipeLUTParams.LUTData[j].Green = CONVERT_16BIT_TO_8_24BIT(gamma.Green[j]);
                    driverGamma.PipeLUTParams.LUTData[j].Blue = CONVERT_16BIT_TO_8_24BIT(gamma.Blue[j]);
                }
            }
        }

        /// <summary>
        /// To find the matrix 3
        /// </summary>
        /// <param name="matrix1">The first matrix</param>
        /// <param name="matrix2">The second matrix</param>
        /// <param name="result">The Result matrix</param>
        private void Matrixmult_3x3(float[,] matrix1, float[,] matrix2, ref float[,] result)
        {
            // Computes result = matrix1 x matrix2 by the row-times-column rule. The result array
            // must be a different array from either input, because entries are written while later
            // ones are still being read.
            checked
            {
                int c, d;

                for (c = 0; c < 3; c++)
                {
                    for (d = 0; d < 3; d++)
                    {
                        // Entry (c,d) is the dot product of row c of matrix1 and column d of
                        // matrix2.
                        result[c, d] = (matrix1[c, 0] * matrix2[0, d]) + (matrix1[c, 1] * matrix2[1, d]) + (matrix1[c, 2] * matrix2[2, d]);
                    }
                }
            }
        }

        /// <summary>
        /// To Apply the Hue saturation
        /// </summary>
        /// <param name="fHue">The float Hue value</param>
        /// <param name="fSaturation">The Saturation value</param>
        /// <param name="bRGB">The bRGB</param>
        /// <param name="CoEff">The Coefficient</param>
        private void ApplyHueSaturationCorrection(float fHue, float fSaturation, bool bRGB, ref float[] CoEff)
        {
            // Hue is taken in degrees and saturation as a percentage offset; CoEff must hold at
            // least 9 entries.
            float ftemp_H = fHue;
            float ftemp_S = fSaturation;

            // Convert degrees to radians
            float HueBy180 = ftemp_H * (float)(Math.PI / 180.0);

            // Define the matrix elements
            float fcosX = (float)Math.Cos(HueBy180);
            // For example hue 90 gives cos 0 and sin 1, so the rotation below maps (Y,U,V) to
            // (Y,-V,U).
            float fsinX = (float)Math.Sin(HueBy180);

            //  YUV 709 VIDEO TO RGB 709
            float[,] MatXYUV709Video709RGB = new float[,]
            {
                { 1,         0,      0  },
                { 0,      fcosX, -fsinX },
                { 0,      fsinX,  fcosX }
            };

            // RGB Saturation Matrix 3X3
            float[,] MatRGBSat = new float[,]
            {
                { 1, 0.0f, 0.0f },
                { 0.0f, (float)(1 + (ftemp_S / 100)), 0.0f },
                { 0.0f, 0.0f, (float)(1 + (ftemp_S / 100)) }
            };

            // Setting Default 3x3 Matrix
            float[,] MatResult = new float[3, 3];

            // 3X3 |Matrix Temp Result|
            float[,] MatTempResult3x3 = new float[3, 3];

            // For RGB output the chroma adjustment is placed between YUV_To_RGB_709 and
            // RGB_To_YUV_709, giving YUV_To_RGB_709 x Sat x Rot x RGB_To_YUV_709. Each step writes
            // into a different array than it reads, as Matrixmult_3x3 requires.
            if (bRGB == true)
            {
                // YUV709 => RGB709
                this.Matrixmult_3x3(YUV_To_RGB_709, MatRGBSat, ref MatResult);

                // |Matrix Result| x MatYUV709Video709RGB = |Matrix TempResult3x3|
                this.Matrixmult_3x3(MatResult, MatXYUV709Video709RGB, ref MatTempResult3x3);

                //|Matrix TempResult3x3| = RGB709 => YUV709 = |Matrix Result|
                this.Matrixmult_3x3(MatTempResult3x3, RGB_To_YUV_709, ref MatResult);
            }
            else
            {
                // For YCbCr output the saturation and rotation matrices are used on their own.
                // Both scale the two chroma axes equally, so their order does not change the
                // product.
                this.Matrixmult_3x3(MatRGBSat, MatXYUV709Video709RGB, ref MatResult);
            }

            // Flattens the 3x3 result in row-major order, so CoEff[0], CoEff[4] and CoEff[8] are
            // the diagonal.
            int ones_1 = 0;
            checked
            {
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        CoEff[ones_1] = MatResult[i, j];
                        ones_1++;
                    }
                }
            }
        }

        /// <summary>
        /// To validate and correct the Hue saturation value
        /// </summary>
        /// <param name="fHue">The Hue value</param>
        /// <param name="fSaturation">The saturation</param>
        /// <param name="bRGB">The rGB value</param>
        /// <param name="coEff">The CoEff value</param>
        private void ValidateAndCorrect(float fHue, float fSaturation, bool bRGB, ref float[] coEff)
        {
            // Hue 0 and 360 are the same angle, so either one with zero saturation means no
            // change. Exact float equality is used, so values such as 359.999 still go through the
            // full computation.
            if (fHue.Equals(0.0f) || fHue.Equals(360.0f))
            {
                if (fSaturation.Equals(0.0f))
                {
                    // Disable CSC
                    coEff[0] = coEff[4] = coEff[8] = 1;
                    // Only the diagonal is written here; the other six CoEff entries keep whatever
                    // the caller passed in.
                    return;
                }
            }

            // Every other combination builds the full matrix, which overwrites all nine CoEff
            // entries.
            this.ApplyHueSaturationCorrection(fHue, fSaturation, bRGB, ref coEff);
        }

        #endregion // Helper Methods

        #region Custom Modes

        /// <summary>
        /// Add Custom Resolution
        /// </summary>
        /// <param name="escapeCustomMode">Escape Custom Mode</param>
        /// <returns>Returns dispModeError</returns>
        public DispModeError AddCustomResolution(EscapeCustomMode escapeCustomMode)
        {
            // Any mode type other than Gen11_StandardCustomMode returns Failed without contacting
            // the driver.
            DispModeError dispModeError = DispModeError.Failed;

            if (escapeCustomMode.modeType == CustomModeType.Gen11_StandardCustomMode)
            {
                // One mode is added per call, and NumOfModes = 1 must match the single source mode
                // packed after the arguments.
                DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS customModeArgs = new DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS
                {
                    CustomModeOp = DD_CUI_ESC_CUSTOM_MODE_OPERATION.DD_CUI_ESC_CUSTOM_MODE_ADD_MODES,
                    TargetId = escapeCustomMode.displayID,
                    NumOfModes = 1,
                };

                // Only the X and Y resolution are passed; no other timing fields of the custom
                // mode are set here.
                DD_CUI_ESC_CUSTOM_SRC_MODE srcMode = new DD_CUI_ESC_CUSTOM_SRC_MODE
                {
                    SourceX = escapeCustomMode.gen11StandardMode.usXRes,
                    SourceY = escapeCustomMode.gen11StandardMode.usYRes,
                };

                // The result comes from the driver's ErrCode mapped by GetDispModeError, or is
                // Failed if the escape itself fails.
                dispModeError = SendCustomModeDataToDriver(customModeArgs, srcMode);
            }

            return dispModeError;
        }

        /// <summary>
        /// Remove Custom Resolution.
        /// </summary>
        /// <param name="displayID">Display ID</param>
        /// <param name="width">Mode width</param>
        /// <param name="height">Mode height</param>
        /// <returns>Returns dispModeError</returns>
        public DispModeError RemoveDriverCustomResolution(int displayID, ushort width, ushort height)
        {
            GFX_ESCAPE_HEADER DDGfxEscape = GetDisplayHeader(DD_ESC_CUSTOM_MODES);

            // Removal names the mode by width and height only, in the same one-mode layout that
            // AddCustomResolution uses.
            DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS customModeArgs = new DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS
            {
                CustomModeOp = DD_CUI_ESC_CUSTOM_MODE_OPERATION.DD_CUI_ESC_CUSTOM_MODE_REMOVE_MODES,
                TargetId = displayID,
                NumOfModes = 1
            };

            DD_CUI_ESC_CUSTOM_SRC_MODE srcMode = new DD_CUI_ESC_CUSTOM_SRC_MODE
            {
                SourceX = width,
                SourceY = height
            };

            // A driver ErrCode outside the known set maps to Successful; see GetDispModeError.
            DispModeError dispModeError = SendCustomModeDataToDriver(customModeArgs, srcMode);
            return dispModeError;
        }

        /// <summary>
        /// To Get Custom Modes
        /// </summary>
        /// <param name="displayID">Display ID</param>
        /// <param name="customModes">Array customModes</param>
        /// <returns>uint</returns>
        public uint GetCustomModes(int displayID, ref EscapeCustomMode[] customModes)
        {
            // Runs in two phases: this escape with NumOfModes = 0 asks only for the count, then a
            // raw escape sized for that count returns the modes.
            GFX_ESCAPE_HEADER DDGfxEscape = GetDisplayHeader(DD_ESC_CUSTOM_MODES);

            DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS customModeArgs = new DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS
            {
                CustomModeOp = DD_CUI_ESC_CUSTOM_MODE_OPERATION.DD_CUI_ESC_CUSTOM_MODE_GET_MODES,
                TargetId = displayID,
                NumOfModes = 0
            };

            // On success the driver reports the number of stored modes in
            // customModeArgs.NumOfModes.
            NTStatus status = DriverInterface<DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS>.InvokeDriverEscape(AdapterID, DDGfxEscape, ref customModeArgs, false);

            if (status == NTStatus.Success)
            {
                // A count of zero leaves customModes unchanged and returns 0.
                if (customModeArgs.NumOfModes > 0)
                {
                    checked
                    {
                        uint customModeArgSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS));
                        uint customSrcModeSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_CUSTOM_SRC_MODE));

                        byte[] arrayBuffer = DriverInterface<DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS>.GetByteArray(customModeArgs);

                        // The buffer holds the argument struct followed by NumOfModes source-mode
                        // structs. With 3 modes it is argSize + 3 x modeSize bytes, and mode i
                        // starts at argSize + i x modeSize.
                        RAWDATA rawData = new RAWDATA
                        {
                            dwSize = customModeArgSize + (customSrcModeSize * customModeArgs.NumOfModes)
                        };

                        rawData.rawData = new byte[rawData.dwSize];

                        // Only the argument header is filled in before sending; the space for the
                        // modes is filled by the driver.
                        Array.Copy(arrayBuffer, rawData.rawData, customModeArgSize);

                        // Any failure here leaves customModes unchanged, but the count from the
                        // first escape is still returned.
                        status = GetRawData(DDGfxEscape, ref rawData);

                        if (status == NTStatus.Success)
                        {
                            // The header is decoded again because the driver writes ErrCode and
                            // may update NumOfModes in the returned buffer.
                            Array.Copy(rawData.rawData, arrayBuffer, customModeArgSize);

                            customModeArgs = DriverInterface<DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS>.GetStructure(arrayBuffer);

                            DispModeError dispErrorCode = GetDispModeError(customModeArgs.ErrCode);

                            // customModes is replaced only when the ErrCode maps to Successful,
                            // which includes codes outside the known set.
                            if (dispErrorCode == DispModeError.Successful)
                            {
                                uint byteIndex = customModeArgSize;
                                byte[] destination = new byte[customSrcModeSize];
                                // A new array replaces the caller's array, sized to the count from
                                // the second reply.
                                customModes = new EscapeCustomMode[customModeArgs.NumOfModes];

                                for (int index = 0; index < customModeArgs.NumOfModes; index++)
                                {
                                    // Copies one source-mode struct from its offset into a scratch
                                    // buffer that is reused for each entry.
                                    Array.Copy(rawData.rawData, byteIndex, destination, 0, customSrcModeSize);

                                    DD_CUI_ESC_CUSTOM_SRC_MODE modes = DriverInterface<DD_CUI_ESC_CUSTOM_SRC_MODE>.GetStructure(destination);

                                    // Only the X and Y resolution are carried over from the
                                    // driver's mode record.
                                    StandardCustomModeN stdCustomMode = new StandardCustomModeN
                                    {
                                        usXRes = (ushort)modes.SourceX,
                                        usYRes = (ushort)modes.SourceY,
                                    };

                                    customModes[index].displayID = displayID;
                                    customModes[index].gen11StandardMode = stdCustomMode;
                                    customModes[index].modeType = CustomModeType.Gen11_StandardCustomMode;

                                    // Moves to the next packed mode record.
                                    byteIndex += customSrcModeSize;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // To get error messages if any
                GetDispModeError(customModeArgs.ErrCode);
            }

            // This may be the first reply's count or the second reply's, depending on how far the
            // method got, so it can be nonzero even when customModes was not filled.
            return customModeArgs.NumOfModes;
        }

        /// <summary>
        ///  Function to Get the Disp mode Errors
        /// </summary>
        /// <param name="ErrCode">DD_CUI_ESC_CUSTOMMODE_ERRORCODES ErrCode</param>
        /// <returns>Returns dispModeError</returns>
        private DispModeError GetDispModeError(DD_CUI_ESC_CUSTOMMODE_ERRORCODES ErrCode)
        {
            DispModeError dispModeError;

            // Maps driver custom-mode codes to DispModeError. Invalid-parameter and generic errors
            // both become BadParam, both "exists" codes become ModeExists, and only insufficient
            // memory becomes Failed.
            switch (ErrCode)
            {
                case DD_CUI_ESC_CUSTOMMODE_ERRORCODES.DD_CUI_ESC_CUSTOMMODE_NO_ERROR:
                    dispModeError = DispModeError.Successful;
                    break;
                case DD_CUI_ESC_CUSTOMMODE_ERRORCODES.DD_CUI_ESC_CUSTOMMODE_INVALID_PARAMETER:
                case DD_CUI_ESC_CUSTOMMODE_ERRORCODES.DD_CUI_ESC_CUSTOMMODE_GENERIC_ERROR_CODE:
                    dispModeError = DispModeError.BadParam;
                    break;
                case DD_CUI_ESC_CUSTOMMODE_ERRORCODES.DD_CUI_ESC_CUSTOMMODE_STANDARD_CUSTOM_MODE_EXISTS:
                case DD_CUI_ESC_CUSTOMMODE_ERRORCODES.DD_CUI_ESC_CUSTOMMODE_NON_CUSTOM_MATCHING_MODE_EXISTS:
                    dispModeError = DispModeError.ModeExists;
                    break;
                case DD_CUI_ESC_CUSTOMMODE_ERRORCODES.DD_CUI_ESC_CUSTOMMODE_INSUFFICIENT_MEMORY:
                    dispModeError = DispModeError.Failed;
                    break;
                default:
                    // Any code not listed above, including a new driver code, is reported as
                    // Successful.
                    dispModeError = DispModeError.Successful;
                    break;
            }

            return dispModeError;
        }

        /// <summary>
        /// To Send Custom Mode Data to driver
        /// </summary>
        /// <param name="driverCustomMode">DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS driverCustomMode</param>
        /// <param name="srcMode">DD_CUI_ESC_CUSTOM_SRC_MODE srcMode</param>
        /// <returns>Returns dispModeError</returns>
        private DispModeError SendCustomModeDataToDriver(DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS driverCustomMode, DD_CUI_ESC_CUSTOM_SRC_MODE srcMode)
        {
            // Stays Failed when the raw escape itself does not succeed; otherwise the driver's
            // ErrCode decides the result.
            DispModeError dispModeError = DispModeError.Failed;

            GFX_ESCAPE_HEADER DDGfxEscape = GetDisplayHeader(DD_ESC_CUSTOM_MODES);

            checked
            {
                uint customModeArgSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS));
                uint customSrcModeSize = (uint)Marshal.SizeOf(typeof(DD_CUI_ESC_CUSTOM_SRC_MODE));

                byte[] arrayBuffer = DriverInterface<DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS>.GetByteArray(driverCustomMode);
                byte[] dataBuffer = DriverInterface<DD_CUI_ESC_CUSTOM_SRC_MODE>.GetByteArray(srcMode);

                // Single-mode layout: the argument struct at offset 0, followed by the source mode
                // at offset customModeArgSize.
                RAWDATA rawData = new RAWDATA
                {
                    dwSize = customModeArgSize + customSrcModeSize
                };

                rawData.rawData = new byte[rawData.dwSize];
                Array.Copy(arrayBuffer, rawData.rawData, customModeArgSize);
                // The offset copy puts the mode bytes directly after the header bytes, with no
                // padding between them.
                Array.Copy(dataBuffer, 0, rawData.rawData, customModeArgSize, customSrcModeSize);

                NTStatus status = GetRawData(DDGfxEscape, ref rawData);

                if (status == NTStatus.Success)
                {
                    // Reads back only the header part so that ErrCode can be decoded; the
                    // source-mode bytes returned by the driver are ignored.
                    Array.Copy(rawData.rawData, arrayBuffer, customModeArgSize);
                    // Updates only the local copy of the parameter; the caller's struct is not
                    // changed.
                    driverCustomMode = DriverInterface<DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS>.GetStructure(arrayBuffer);
                    dispModeError = GetDispModeError(driverCustomMode.ErrCode);
                }
            }

            return dispModeError;
        }

        #endregion // Custom Modes

        #region Pixel Intensity changes

        /// <summary>
        /// Method to get the D3D settings
        /// </summary>
        /// <param name="d3DGlobalSettings">The pointer to global setting</param>
        /// <returns>Returns true/false</returns>
        public bool GetD3DGlobalSettings(ref D3DGlobalSettings d3DGlobalSettings)
        {
            // Both values must exist, but only GlobalN is decoded; Global is read only to check
            // that it is present.
            object objectValue = RegistryService.ReadHKLM("3D", "Global", true, false);
            object GlobalN = RegistryService.ReadHKLM("3D", "GlobalN", true, false);
            if (objectValue == null || GlobalN == null)
            {
                // A missing value leaves the caller's struct untouched.
                return false;
            }

            // The registry value must be binary data laid out as D3DGlobalSettingsGen11, or the
            // cast and decoding fail.
            byte[] globalArray = (byte[])GlobalN;
            D3DGlobalSettingsGen11 globalSettingsGen11 = DriverInterface<D3DGlobalSettingsGen11>.GetStructure(globalArray);

            d3DGlobalSettings.ApplicationOptimalModeEnable = globalSettingsGen11.ApplicationOptimalModeEnable;
            d3DGlobalSettings.ApplicationProfileExist = globalSettingsGen11.ApplicationProfileExist;
            d3DGlobalSettings.AdaptiveTessellation = globalSettingsGen11.AdaptiveTessellation;
            return true;
        }

         /// <summary>
        /// Method to set the D3D APP
        /// </summary>
        /// <param name="d3DGlobalSettings">The pointer to global setting</param>
        /// <returns>Returns true/false</returns>
        public bool SetD3DGlobalSettings(D3DGlobalSettings d3DGlobalSettings)
        {
            // ApplicationOptimalModeEnable is always written as AIL_ENABLE, whatever value the
            // caller passed; only the other two fields are taken from the argument.
            D3DGlobalSettingsGen11 globalSettingsGen11 = new D3DGlobalSettingsGen11
            {
                ApplicationOptimalModeEnable = D3D_AIL.AIL_ENABLE,
                ApplicationProfileExist = d3DGlobalSettings.ApplicationProfileExist,
                AdaptiveTessellation = d3DGlobalSettings.AdaptiveTessellation
            };
            byte[] SettingsArray = DriverInterface<D3DGlobalSettingsGen11>.GetByteArray(globalSettingsGen11);
            // The same bytes go to Global and GlobalN under both HKCU and HKLM, so all four copies
            // match and ProcessMismatch finds no difference afterwards.
            RegistryService.WriteHKCU("3D", "Global", SettingsArray, RegistryValueKind.Binary, true, false);
            RegistryService.WriteHKLM("3D", "Global", SettingsArray, RegistryValueKind.Binary, true);
            RegistryService.WriteHKCU("3D", "GlobalN", SettingsArray, RegistryValueKind.Binary, true, false);
            RegistryService.WriteHKLM("3D", "GlobalN", SettingsArray, RegistryValueKind.Binary, true);
            // Returns true without checking the results of the registry writes.
            return true;
        }

        /// <summary>
        /// Method to process mismatch
        /// </summary>
        /// <returns>Returns true/false</returns>
        public bool ProcessMismatch()
        {
            try
            {
                // Compares the two HKLM copies, Global and GlobalN. If they differ, GlobalN is
                // treated as the source and all four copies are rewritten from it.
                object objGlobalRegSettingsValue = RegistryService.ReadHKLM("3D", "Global", true, false);
                object objGlobalRegSettingsValueN = RegistryService.ReadHKLM("3D", "GlobalN", true, false);
                if (objGlobalRegSettingsValue == null || objGlobalRegSettingsValueN == null)
                {
                    // Values not yet Initialized to Driver Registry Space
                    return true;
                }

                byte[] GlobalArray = (byte[])objGlobalRegSettingsValue;
                D3DGlobalSettingsGen11 globalSettings = DriverInterface<D3DGlobalSettingsGen11>.GetStructure(GlobalArray);

                byte[] GlobalArrayN = (byte[])objGlobalRegSettingsValueN;
                D3DGlobalSettingsGen11 globalSettingsN = DriverInterface<D3DGlobalSettingsGen11>.GetStructure(GlobalArrayN);

                // Compares only the three fields the settings struct carries; any other bytes in
                // the values are ignored.
                if (globalSettingsN.ApplicationProfileExist != globalSettings.ApplicationProfileExist ||
                    globalSettingsN.AdaptiveTessellation != globalSettings.AdaptiveTessellation ||
                    globalSettingsN.ApplicationOptimalModeEnable != globalSettings.ApplicationOptimalModeEnable)
                {
                    // The rewrite goes through SetD3DGlobalSettings, so
                    // ApplicationOptimalModeEnable ends up as AIL_ENABLE even when GlobalN held
                    // another value.
                    this.SetD3DGlobalSettings(this.GetRegistryValues(globalSettingsN));
                }
            }
            catch (Exception exception)
            {
                // Exceptions from reading, casting or decoding are logged and turned into the
                // false return.
                LoggingServices.Instance.WriteLine<D3DDriverInterface>($"ProcessMismatch. Exception:" + exception.Message + exception.InnerException, LogLevel.Error);
            }

            // Returns false both after syncing and when the values already match, so the result
            // shows only whether the values were missing.
            return false;
        }

        /// <summary>
        /// Get the registery value
        /// </summary>
        /// <param name="globalSettings">The pointer to global setting</param>
        /// <returns>Returns the global settings</returns>
        private D3DGlobalSettings GetRegistryValues(D3DGlobalSettingsGen11 globalSettings)
        {
            // Copies the three fields one to one; SetD3DGlobalSettings then replaces
            // ApplicationOptimalModeEnable with AIL_ENABLE.
            return new D3DGlobalSettings
            {
                ApplicationOptimalModeEnable = globalSettings.ApplicationOptimalModeEnable,
                ApplicationProfileExist = globalSettings.ApplicationProfileExist,
                AdaptiveTessellation = globalSettings.AdaptiveTessellation
            };
        }

        #endregion

        #region Display Sharpness
        /// <summary>
        /// To Get the DisplaySharpness
        /// </summary>
        /// <param name="payload">Display Sharpness data</param>
        /// <returns>Returns DisplaySharpness status to the client/caller</returns>
        public NTStatus GetDisplaySharpness(ref DisplaySharpnessPayload payload)
        {
            // Stays NotSupported if an exception is raised before the escape returns.
            NTStatus status = NTStatus.NotSupported;
            try
            {
                if (payload == null)
                {
                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetDisplaySharpness: Sharpness data is Null", LogLevel.Error);
                    // A null payload gives CommandFailed and nothing is sent to the driver.
                    return NTStatus.CommandFailed;
                }

                DD_IGCC_ESC_GET_SET_SHARPNESS_ARGS displaySharpnessArgs = new DD_IGCC_ESC_GET_SET_SHARPNESS_ARGS
                {
                    EscVersion = DD_IGCC_ESC_SHARPNESS_INTERFACE_VERSION.ESC_SHARPNESS_INTERFACE_VERSION_1,
                    Opcode = DD_IGCC_ESC_SHARPNESS_OPCODE.DD_IGCC_ESC_GET_SHARPNESS,
                    TargetId = payload.DisplayId,
                };

                GFX_ESCAPE_HEADER header = this.GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_SHARPNESS_FACTOR);
                status = DriverInterface<DD_IGCC_ESC_GET_SET_SHARPNESS_ARGS>.InvokeDriverEscape(this.AdapterID, header, ref displaySharpnessArgs, false);

                // The escape status is stored in the payload even on failure; Enable, Supported
                // and SharpnessIntensity change only on success.
                payload.Status = status;
                if (status == NTStatus.Success)
                {
                    // Only the exact value 1 counts as true; any other driver value reads as
                    // false.
                    payload.Enable = displaySharpnessArgs.Enable == 1;
                    payload.Supported = displaySharpnessArgs.Supported == 1;
                    payload.SharpnessIntensity = displaySharpnessArgs.SharpnessIntensity;
                }
            }
            catch (Exception exception)
            {
                // Logged and swallowed; the returned status is whatever had been set before the
                // exception.
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>($"GetDisplaySharpness. Exception:" + exception.Message + exception.InnerException, LogLevel.Error);
            }

            return status;
        }
        #endregion
    }
}

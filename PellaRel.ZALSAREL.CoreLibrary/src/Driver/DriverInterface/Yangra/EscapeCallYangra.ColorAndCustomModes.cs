/*
 * Covers colour-model, gamma, hue/saturation, custom-resolution, 3D global-setting and sharpness
 * work for one adapter. Each driver request goes out as an escape built from GetDisplayHeader and
 * AdapterID, either through InvokeDriverEscape or through GetRawData. For GetRawData the args
 * struct is packed into a byte buffer, followed by any mode records, and only the struct's fields
 * are read back afterwards. Gamma tables are converted between 16-bit values and 8.24 fixed point.
 * Hue and saturation become a flattened 3x3 matrix. The 3D settings are kept as binary registry
 * values named "Global" and "GlobalN", which ProcessMismatch keeps equal.
 */
using PellaRel.ZALSAREL.CoreLibrary.D3D;
using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;
using PellaRel.ZALSAREL.CoreLibrary.Display;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model.ColorDataYangra;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model.DisplayDataYangra;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra
{
    /// <summary>
    /// Implementation of <see cref="IEscapeInterface"/> for hardware which supports gen9,10,11,11lp
    /// It does not contain any logic to re-direct to sub-modules. 
    /// Everything is inside this module. 
    /// </summary>
    public partial class EscapeCallYangra : IEscapeInterface
    {
        /// <summary>
        /// Returns NotSupported without sending any escape, and dispColorData is never read.
        /// </summary>
        public NativeMethods.NTStatus SetColorAccuracyValue(DisplayColorData dispColorData)
        {
            return NativeMethods.NTStatus.NotSupported;
        }

        /// <summary>
        /// Returns at once, so no escape is sent and colorData is ignored.
        /// </summary>
        public void SetHueSaturationWG(DisplayColorData colorData)
        {
            return;
        }


        /// <summary>
        /// ColorMetry Info of display
        /// </summary>
        /// <param name="displayID"></param>
        /// <returns></returns>
        public bool GetColorAccuracyValue(int displayID)
        {
            // Reports false for every displayID without querying the driver.
            return false;
        }

        /// <summary>
        /// Queries the current colour model only when the display reports nonzero YCbCrCSCSupport.
        /// It returns UNKNOWN both when that support is absent and when the escape fails, so a
        /// caller cannot tell these two cases apart.
        /// </summary>
        private DD_CUI_ESC_COLOR_MODEL GetCOLORMETRYInfo(int displayID)
        {
            if (GetDisplayDeviceInfo(displayID).DispFtrSupport.YCbCrCSCSupport != 0)
            {
                DD_CUI_ESC_GET_SET_COLOR_MODEL_ARGS driverArgs = new DD_CUI_ESC_GET_SET_COLOR_MODEL_ARGS
                {
                    Operation = DD_CUI_ESC_COLOR_OPERATION.DD_CUI_ESC_COLOR_OPERATION_GET,
                    TargetID = displayID,
                };
                GFX_ESCAPE_HEADER header = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_COLOR_MODEL);

                // driverArgs is passed by ref, and on success the driver's answer is read from its
                // ColorModel field.
                if (DriverInterface<DD_CUI_ESC_GET_SET_COLOR_MODEL_ARGS>.InvokeDriverEscape(AdapterID, header, ref driverArgs, false) == NativeMethods.NTStatus.Success)
                {
                    return driverArgs.ColorModel;
                }
            }
            return DD_CUI_ESC_COLOR_MODEL.DD_CUI_ESC_COLOR_MODEL_UNKNOWN;
        }


        /// <summary>
        /// Treats the value as flags within 0 to 7 and returns true exactly when the bit worth 2 is
        /// set. Values of 8 or more return false even with that bit set, for example 10.
        /// </summary>
        private bool HueSaurationSupported(int value)
        {
            return value switch
            {
                2 or 3 or 6 or 7 => true,
                _ => false,
            };
        }

        /// <summary>
        /// Returns true only for the odd values 1, 3, 5 and 7, that is, the bit worth 1 set within
        /// 0 to 7. A value such as 9 gives false.
        /// </summary>
        private bool YcBCrSupported(int value)
        {
            return value switch
            {
                1 or 3 or 5 or 7 => true,
                _ => false,
            };
        }

        /// <summary>
        /// true requests YCbCr and false requests RGB. The DD_CUI_ESC_COLOR_MODELS value is cast to
        /// the DD_CUI_ESC_COLOR_MODEL field type. Unlike the getter, this does not check
        /// YCbCrCSCSupport, and the escape status is returned as is.
        /// </summary>
        private NativeMethods.NTStatus SetCOLORIMETRYInfo(int displayID, bool YCbCrValue)
        {
            DD_CUI_ESC_GET_SET_COLOR_MODEL_ARGS driverArgs = new DD_CUI_ESC_GET_SET_COLOR_MODEL_ARGS
            {
                Operation = DD_CUI_ESC_COLOR_OPERATION.DD_CUI_ESC_COLOR_OPERATION_SET,
                TargetID = displayID,
                ColorModel = (DD_CUI_ESC_COLOR_MODEL)(YCbCrValue ? DD_CUI_ESC_COLOR_MODELS.DD_CUI_ESC_COLOR_MODEL_YCbCr : DD_CUI_ESC_COLOR_MODELS.DD_CUI_ESC_COLOR_MODEL_RGB),
            };
            GFX_ESCAPE_HEADER header = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_COLOR_MODEL);
            return DriverInterface<DD_CUI_ESC_GET_SET_COLOR_MODEL_ARGS>.InvokeDriverEscape(AdapterID, header, ref driverArgs, false);
        }

        /// <summary>
        /// Converts 16 bit to 8.24 bit
        /// </summary>
        /// <param name="usValue"></param>
        /// <returns></returns>
        private uint CONVERT_16BIT_TO_8_24BIT(uint usValue)
        {
            // 16777216 is 2^24, the weight of 1.0 when there are 24 fractional bits. A value equal
            // to MAX_16BIT_VALUE maps to 16777216 (1.0 in 8.24), and 0 maps to 0. The final cast
            // truncates.
            return (uint)((usValue / MAX_16BIT_VALUE) * 16777216.0);
        }

        /// <summary>
        /// Converts from Driver Gamma struct to GCP gamma format
        /// </summary>
        /// <param name="driverGamma"></param>
        /// <param name="gamma"></param>
        private void ConvertToGCPGamma(DD_CUI_ESC_GET_SET_GAMMA_ARGS driverGamma, ref GCP_Gamma gamma)
        {
            // All three channel arrays take the full LUTData length, but only the first NumSamples
            // entries are filled. The rest stay zero, and usValidEntries tells consumers how many
            // entries are meaningful.
            gamma.Red = new uint[driverGamma.PipeLUTParams.LUTData.Length];
            gamma.Green = new uint[driverGamma.PipeLUTParams.LUTData.Length];
            gamma.Blue = new uint[driverGamma.PipeLUTParams.LUTData.Length];
            gamma.usValidEntries = driverGamma.PipeLUTParams.NumSamples;

            for (int i = 0; i < driverGamma.PipeLUTParams.NumSamples; i++)
            {
                // Inverse of CONVERT_16BIT_TO_8_24BIT: divide by 2^24 in double, then scale to the
                // 16-bit range. An entry of 16777216 becomes MAX_16BIT_VALUE.
                gamma.Blue[i] = (uint)((driverGamma.PipeLUTParams.LUTData[i].Blue / 16777216.0) * MAX_16BIT_VALUE);
                gamma.Red[i] = (uint)((driverGamma.PipeLUTParams.LUTData[i].Red / 16777216.0) * MAX_16BIT_VALUE);
                gamma.Green[i] = (uint)((driverGamma.PipeLUTParams.LUTData[i].Green / 16777216.0) * MAX_16BIT_VALUE);
            }
        }

        /// <summary>
        /// Converts From Gcp Gamma to driver Gamma
        /// </summary>
        /// <param name="gamma"></param>
        /// <param name="driverGamma"></param>
        private void ConvertToDriverGamma(GCP_Gamma gamma, ref DD_CUI_ESC_GET_SET_GAMMA_ARGS driverGamma)
        {
            // LUTData is replaced by an array sized from gamma.Red.Length, and only the first
            // usValidEntries slots are converted, leaving the rest zero. PipeLUTParams.NumSamples
            // is not changed here.
            driverGamma.PipeLUTParams.LUTData = new DD_CUI_ESC_RGB_DDU8_24[gamma.Red.Length];
            for (int i = 0; i < gamma.usValidEntries; i++)
            {
                driverGamma.PipeLUTParams.LUTData[i].Red = CONVERT_16BIT_TO_8_24BIT(gamma.Red[i]);
                driverGamma.PipeLUTParams.LUTData[i].Green = CONVERT_16BIT_TO_8_24BIT(gamma.Green[i]);
                driverGamma.PipeLUTParams.LUTData[i].Blue = CONVERT_16BIT_TO_8_24BIT(gamma.Blue[i]);
            }

        }

        /// <summary>
        /// Multiply Two 3x3 matrices
        /// </summary>
        /// <param name="matrix1"></param>
        /// <param name="matrix2"></param>
        /// <param name="result"></param>
        private void Matrixmult_3x3(float[,] matrix1, float[,] matrix2, ref float[,] result)
        {
            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    // Row-by-column product, result[x,y] = sum over k of m1[x,k]*m2[k,y]. result
                    // is written while the inputs are still being read, so it must be a separate
                    // preallocated 3x3 array. The callers below alternate ColorMatrix and
                    // tempMatrix so this holds.
                    result[x, y] = matrix1[x, 0] * matrix2[0, y] + matrix1[x, 1] * matrix2[1, y] + matrix1[x, 2] * matrix2[2, y];
                }
            }
        }

        /// <summary>
        /// Builds the hue and saturation matrix in YUV space: a rotation of the two chroma axes by
        /// the hue angle and a scaling of those same axes. RGB input is wrapped with the 709
        /// conversions. The 3x3 result is written row-major into CoEff, which must hold at least 9
        /// elements.
        /// </summary>
        private void ApplyHueSaturationCorrection(float fHue, float fSaturation, bool bRGB, ref float[] CoEff)
        {
            float dwAngle = fHue;
            float dwSatuConfigScale = fSaturation;

            // 0.017453292 is pi/180. For example, a hue of 90 gives about 1.5708 rad, with cos
            // about 0 and sin 1.
            float fDegreeToRadian = dwAngle * 0.017453292f;

            float fCos = (float)Math.Cos(fDegreeToRadian);
            float fSin = (float)Math.Sin(fDegreeToRadian);

            float[,] ColorMatrix = new float[3, 3];
            float[,] tempMatrix = new float[3, 3];

            // The first row and column leave component 0, the luma, untouched. Only the two chroma
            // components are rotated.
            float[,] matrixRotation = new float[3, 3] {  
                { 1, 0, 0},         
                { 0, fCos, -fSin},  
                { 0, fSin,  fCos}   
            };

            // Saturation is a percentage offset from 1.0. For example, 0 gives 1.0 (no change), 50
            // gives 1.5, and -100 gives 0, which removes all chroma.
            float satValue = 1.0f + (dwSatuConfigScale / 100.0f);

            float[,] matrixSaturation = new float[3, 3]
            {
                { 1.0f, 0f, 0f},
                { 0f,  satValue, 0f},
                { 0f,  0f,  satValue}
            };

            // Applied to a column vector, the rightmost factor acts first: RGB to YUV, then the
            // hue rotation, then the saturation scale, then back to RGB. The saturation scale is
            // equal on both chroma axes, so it commutes with the rotation.
            if (bRGB)
            {
                Matrixmult_3x3(ColorCorrectionDataYangra.YUV_To_RGB_709, matrixSaturation, ref ColorMatrix);
                Matrixmult_3x3(ColorMatrix, matrixRotation, ref tempMatrix);
                Matrixmult_3x3(tempMatrix, ColorCorrectionDataYangra.RGB_To_YUV_709, ref ColorMatrix);
            }
            else
            { // No need of color space conversion as the values are already in YUV format
                // Without the colour-space wrap, the matrix is just saturation times rotation,
                // acting directly on YUV values.
                Matrixmult_3x3(matrixSaturation, matrixRotation, ref ColorMatrix);
            }

            // Row-major flattening, CoEff[3*x + y] = ColorMatrix[x, y], so indices 0, 4 and 8 hold
            // the diagonal.
            int count = 0;
            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    CoEff[count] = ColorMatrix[x, y];
                    count++;
                }
            }
        }

        /// <summary>
        /// Takes a shortcut when there is no hue change (exactly 0 or 360) and saturation is
        /// exactly 0. The comparisons are exact float equality, so a hue such as 359.9 still goes
        /// through the full matrix path.
        /// </summary>
        private void ValidateAndCorrect(float fHue, float fSaturation, bool bRGB, ref float[] coEff)
        {
            if (((fHue.Equals(0.0f) || fHue.Equals(360.0f))) && (fSaturation.Equals(0.0f)))
            {
                // Only the diagonal is written here. The six off-diagonal entries keep whatever
                // the caller's array held, which is zero for a freshly allocated array.
                coEff[0] = 1;
                coEff[4] = 1;
                coEff[8] = 1;
            }
            else
            {
                ApplyHueSaturationCorrection(fHue, fSaturation, bRGB, ref coEff);
            }
        }

        /// <summary>
        /// Adds custom resolution
        /// </summary>
        /// <param name="escapeCustomMode"></param>
        /// <returns></returns>
        public DispModeError AddCustomResolution(EscapeCustomMode escapeCustomMode)
        {
            // Any modeType other than Gen11_StandardCustomMode returns Failed without contacting
            // the driver.
            DispModeError disperr = DispModeError.Failed;
            if (escapeCustomMode.modeType == CustomModeType.Gen11_StandardCustomMode)
            {
                // NumOfModes is 1 because SendCustomModeDataToDriver appends exactly one
                // source-mode record after this struct.
                var driverCustomMode = new DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS
                {
                    CustomModeOp = DD_CUI_ESC_CUSTOM_MODE_OPERATION.DD_CUI_ESC_CUSTOM_MODE_ADD_MODES,
                    TargetId = escapeCustomMode.displayID,
                    NumOfModes = 1,
                };
                var srcMode = new DD_CUI_ESC_CUSTOM_SRC_MODE
                {
                    SourceX = escapeCustomMode.gen11StandardMode.usXRes,
                    SourceY = escapeCustomMode.gen11StandardMode.usYRes,
                };
                disperr = SendCustomModeDataToDriver(driverCustomMode, srcMode);
            }
            return disperr;
        }

        /// <summary>
        /// Uses the same one-record buffer layout as AddCustomResolution with the REMOVE_MODES
        /// operation. The mode is matched by width and height, and the driver's error code is
        /// returned after mapping through GetDispModeError.
        /// </summary>
        public DispModeError RemoveDriverCustomResolution(int displayID, ushort width, ushort height)
        {
            GFX_ESCAPE_HEADER header = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_CUSTOM_MODES);
            var driverCustomMode = new DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS
            {
                CustomModeOp = DD_CUI_ESC_CUSTOM_MODE_OPERATION.DD_CUI_ESC_CUSTOM_MODE_REMOVE_MODES,
                TargetId = displayID,
                NumOfModes = 1,
            };
            var srcMode = new DD_CUI_ESC_CUSTOM_SRC_MODE
            {
                SourceX = width,
                SourceY = height,
            };

            return SendCustomModeDataToDriver(driverCustomMode, srcMode);
        }

        /// <summary>
        /// Get Custom Resolution list for display
        /// </summary>
        /// <param name="displayID"></param>
        /// <param name="customModes"></param>
        /// <returns></returns>
        public uint GetCustomModes(int displayID, ref EscapeCustomMode[] customModes)
        {
            // Works in two passes. The first escape, with NumOfModes 0, asks only for the count.
            // The second fetches that many records through a raw buffer. The count reported by the
            // driver is returned, and customModes is replaced only when both calls succeed and the
            // error code maps to Successful.
            GFX_ESCAPE_HEADER header = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_CUSTOM_MODES);
            var driverCustomMode = new DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS
            {
                CustomModeOp = DD_CUI_ESC_CUSTOM_MODE_OPERATION.DD_CUI_ESC_CUSTOM_MODE_GET_MODES,
                TargetId = displayID,
                NumOfModes = 0,
            };
            if (DriverInterface<DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS>.InvokeDriverEscape(AdapterID, header, ref driverCustomMode, false) == NativeMethods.NTStatus.Success)
            {
                if (driverCustomMode.NumOfModes > 0)
                {
                    // size1 is the marshalled args struct and size2 one mode record. For example,
                    // 3 modes need a buffer of size1 + 3*size2 bytes.
                    uint size1 = (uint)Marshal.SizeOf(driverCustomMode);
                    uint size2 = (uint)Marshal.SizeOf<DD_CUI_ESC_CUSTOM_SRC_MODE>();
                    byte[] structByte = DriverInterface<DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS>.GetByteArray(driverCustomMode);
                    RAWDATA rawData = new RAWDATA()
                    {
                        dwSize = (uint)(size1 + (size2 * driverCustomMode.NumOfModes)),
                    };
                    rawData.rawData = new byte[rawData.dwSize];
                    // Only the args struct is copied into the front of the buffer. The zeroed tail
                    // is left for the driver to fill with mode records.
                    Array.Copy(structByte, rawData.rawData, size1);

                    if (GetRawData(header, ref rawData) == NativeMethods.NTStatus.Success)
                    {
                        // The header part is decoded first to obtain ErrCode and the NumOfModes
                        // the driver reports for this pass.
                        Array.Copy(rawData.rawData, structByte, size1);
                        driverCustomMode = DriverInterface<DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS>.GetStructure(structByte);
                        if (GetDispModeError(driverCustomMode.ErrCode) == DispModeError.Successful)
                        {
                            uint startPoint1 = size1;
                            byte[] ModeStructByteArr = new byte[size2];
                            customModes = new EscapeCustomMode[driverCustomMode.NumOfModes];
                            for (int i = 0; i < driverCustomMode.NumOfModes; i++)
                            {
                                // Records lie back to back straight after the args struct, so
                                // record i starts at byte size1 + i*size2.
                                Array.Copy(rawData.rawData, startPoint1, ModeStructByteArr, 0, size2);

                                var modesrc = DriverInterface<DD_CUI_ESC_CUSTOM_SRC_MODE>.GetStructure(ModeStructByteArr);
                                // SourceX and SourceY are narrowed to ushort for the standard
                                // custom-mode model.
                                var customMode = new StandardCustomModeN
                                {
                                    usXRes = (ushort)modesrc.SourceX,
                                    usYRes = (ushort)modesrc.SourceY,
                                };
                                customModes[i].displayID = displayID;
                                customModes[i].gen11StandardMode = customMode;
                                customModes[i].modeType = CustomModeType.Gen11_StandardCustomMode;
                                startPoint1 = startPoint1 + size2;
                            }
                        }
                    }
                }
            }
            else
            {
                GetDispModeError(driverCustomMode.ErrCode);
            }
            return driverCustomMode.NumOfModes;
        }

        /// <summary>
        /// Maps the driver's custom-mode codes onto DispModeError. Both "mode exists" codes become
        /// ModeExists, and insufficient memory becomes Failed. Any code not listed falls to the
        /// default and counts as Successful.
        /// </summary>
        private DispModeError GetDispModeError(DD_CUI_ESC_CUSTOMMODE_ERRORCODES ErrCode)
        {
            switch (ErrCode)
            {
                case DD_CUI_ESC_CUSTOMMODE_ERRORCODES.DD_CUI_ESC_CUSTOMMODE_NO_ERROR:
                    return DispModeError.Successful;
                case DD_CUI_ESC_CUSTOMMODE_ERRORCODES.DD_CUI_ESC_CUSTOMMODE_INVALID_PARAMETER:
                case DD_CUI_ESC_CUSTOMMODE_ERRORCODES.DD_CUI_ESC_CUSTOMMODE_GENERIC_ERROR_CODE:
                    return DispModeError.BadParam;
                case DD_CUI_ESC_CUSTOMMODE_ERRORCODES.DD_CUI_ESC_CUSTOMMODE_STANDARD_CUSTOM_MODE_EXISTS:
                case DD_CUI_ESC_CUSTOMMODE_ERRORCODES.DD_CUI_ESC_CUSTOMMODE_NON_CUSTOM_MATCHING_MODE_EXISTS:
                    return DispModeError.ModeExists;
                case DD_CUI_ESC_CUSTOMMODE_ERRORCODES.DD_CUI_ESC_CUSTOMMODE_INSUFFICIENT_MEMORY:
                    return DispModeError.Failed;
                default:
                    return DispModeError.Successful;
            }
        }

        /// <summary>
        /// Packs the args struct followed by exactly one source-mode record into one contiguous
        /// buffer and sends it as a DD_ESC_CUSTOM_MODES raw escape. Afterwards only the args part
        /// is decoded. Failed is returned if the escape itself does not succeed; otherwise the
        /// result is the mapped ErrCode.
        /// </summary>
        private DispModeError SendCustomModeDataToDriver(DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS driverCustomMode, DD_CUI_ESC_CUSTOM_SRC_MODE srcMode)
        {
            DispModeError disperr = DispModeError.Failed;

            GFX_ESCAPE_HEADER header = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_CUSTOM_MODES);

            uint size1 = (uint)Marshal.SizeOf(driverCustomMode);
            uint size2 = (uint)Marshal.SizeOf<DD_CUI_ESC_CUSTOM_SRC_MODE>();

            byte[] structByte = DriverInterface<DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS>.GetByteArray(driverCustomMode);
            byte[] structByte2 = DriverInterface<DD_CUI_ESC_CUSTOM_SRC_MODE>.GetByteArray(srcMode);

            RAWDATA rawData = new RAWDATA()
            {
                dwSize = size1 + size2,
            };
            rawData.rawData = new byte[rawData.dwSize];
            Array.Copy(structByte, rawData.rawData, size1);

            // The mode record is placed at offset size1, directly after the args struct.
            Array.Copy(structByte2, 0, rawData.rawData, size1, size2);

            if (GetRawData(header, ref rawData) == NativeMethods.NTStatus.Success)
            {
                Array.Copy(rawData.rawData, structByte, size1);
                driverCustomMode = DriverInterface<DD_CUI_ESC_GET_SET_CUSTOM_MODE_ARGS>.GetStructure(structByte);
                disperr = GetDispModeError(driverCustomMode.ErrCode);
            }
            return disperr;
        }
        /// <summary>
        /// Gets the D3D Global Settings
        /// </summary>
        /// <param name="d3DGlobalSettings"></param>
        /// <returns></returns>
        public bool GetD3DGlobalSettings(ref D3DGlobalSettings d3DGlobalSettings)
        {
            // Both values must exist or the method returns false. Only "GlobalN" is decoded, and
            // the contents of "Global" are checked only for presence.
            var oldRegistry = RegistryService.ReadHKLM("3D", "Global", true, false);
            var registry_Key1 = RegistryService.ReadHKLM("3D", "GlobalN", true, false);
            if (oldRegistry == null || registry_Key1 == null)
                return false;

            // The registry value is cast to byte[], which throws InvalidCastException if it is not
            // a binary value.
            D3DGlobalSettingsGen11 globalSettings = DriverInterface<D3DGlobalSettingsGen11>.GetStructure((byte[])registry_Key1);
            d3DGlobalSettings.ApplicationOptimalModeEnable = globalSettings.ApplicationOptimalModeEnable;
            d3DGlobalSettings.ApplicationProfileExist = globalSettings.ApplicationProfileExist;
            d3DGlobalSettings.AdaptiveTessellation = globalSettings.AdaptiveTessellation;
            return true;
        }
        /// <summary>
        /// Sets the D3D Global Settings
        /// </summary>
        /// <param name="d3DGlobalSettings"></param>
        /// <returns></returns>
        public bool SetD3DGlobalSettings(D3DGlobalSettings d3DGlobalSettings)
        {
            // ApplicationOptimalModeEnable is always written as AIL_ENABLE, whatever the caller
            // passed. Only the other two fields are taken from the argument.
            var globalSettings = new D3DGlobalSettingsGen11
            {
                ApplicationOptimalModeEnable = D3D_AIL.AIL_ENABLE,
                ApplicationProfileExist = d3DGlobalSettings.ApplicationProfileExist,
                AdaptiveTessellation = d3DGlobalSettings.AdaptiveTessellation
            };
            var byteArray = DriverInterface.DriverInterface<D3DGlobalSettingsGen11>.GetByteArray(globalSettings);
            // The same bytes go to both value names in both HKCU and HKLM, so ProcessMismatch
            // finds them identical afterwards. The write results are not checked, and true is
            // returned once all four calls return.
            RegistryService.WriteHKCU("3D", "Global", byteArray, Microsoft.Win32.RegistryValueKind.Binary, true, false);
            RegistryService.WriteHKLM("3D", "Global", byteArray, Microsoft.Win32.RegistryValueKind.Binary, true);
            RegistryService.WriteHKCU("3D", "GlobalN", byteArray, Microsoft.Win32.RegistryValueKind.Binary, true, false);
            RegistryService.WriteHKLM("3D", "GlobalN", byteArray, Microsoft.Win32.RegistryValueKind.Binary, true);
            return true;
        }

        /// <summary>
        /// Reconciles "Global" and "GlobalN". If only one exists, both are rewritten from it. If
        /// both exist and differ in any of the three fields, "GlobalN" wins. Rewriting goes through
        /// SetD3DGlobalSettings, so ApplicationOptimalModeEnable ends up as AIL_ENABLE. The method
        /// returns true only when both values are absent; every other path, including reconciling
        /// and exceptions, returns false.
        /// </summary>
        public bool ProcessMismatch()
        {
            try
            {
                var oldRegistry = RegistryService.ReadHKLM("3D", "Global", true, false);
                var newRegistry = RegistryService.ReadHKLM("3D", "GlobalN", true, false);
                if (oldRegistry == null && newRegistry == null)
                    return true;

                if (oldRegistry != null && newRegistry == null)
                {
                    D3DGlobalSettingsGen11 globalSettings = DriverInterface<D3DGlobalSettingsGen11>.GetStructure((byte[])oldRegistry);
                    var resultData = GetRegistryValues(globalSettings);
                    SetD3DGlobalSettings(resultData);
                }
                else if (newRegistry != null && oldRegistry == null)
                {
                    D3DGlobalSettingsGen11 globalSettings = DriverInterface<D3DGlobalSettingsGen11>.GetStructure((byte[])newRegistry);
                    var resultData = GetRegistryValues(globalSettings);
                    SetD3DGlobalSettings(resultData);
                }
                else
                {
                    D3DGlobalSettingsGen11 globalSettings = DriverInterface<D3DGlobalSettingsGen11>.GetStructure((byte[])oldRegistry);
                    D3DGlobalSettingsGen11 globalSettings1 = DriverInterface<D3DGlobalSettingsGen11>.GetStructure((byte[])newRegistry);
                    if (globalSettings1.ApplicationProfileExist != globalSettings.ApplicationProfileExist ||
                        globalSettings1.AdaptiveTessellation != globalSettings.AdaptiveTessellation ||
                        globalSettings1.ApplicationOptimalModeEnable != globalSettings.ApplicationOptimalModeEnable)
                    {
                        var resultData = GetRegistryValues(globalSettings1);
                        SetD3DGlobalSettings(resultData);
                    }
                }
            }
            catch (Exception ex)
            {
                // Decode or registry exceptions are logged here and not rethrown, and the method
                // then returns false.
                LoggingServices.Instance.WriteLine<D3DDriverInterface>("ProcessMismatch. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return false;
        }
        /// <summary>
        /// Copies the three fields of the stored struct into the public settings model without any
        /// conversion.
        /// </summary>
        private D3DGlobalSettings GetRegistryValues(D3DGlobalSettingsGen11 globalSettings)
        {
            var r = new D3DGlobalSettings()
            {
                ApplicationOptimalModeEnable = globalSettings.ApplicationOptimalModeEnable,
                ApplicationProfileExist = globalSettings.ApplicationProfileExist,
                AdaptiveTessellation = globalSettings.AdaptiveTessellation
            };
            return r;
        }
        public NativeMethods.NTStatus GetDisplaySharpness(ref DisplaySharpnessPayload payload)
        {

            // status starts as NotSupported, so an exception thrown before the escape completes
            // returns NotSupported.
            var status = NativeMethods.NTStatus.NotSupported;
            try
            {
                if (null == payload)
                {
                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetDisplaySharpness: Sharpness data is Null", LogLevel.Error, null, LogFilters.None);
                    // A null payload returns CommandFailed without an escape, and there is then no
                    // payload on which to record Status.
                    return NativeMethods.NTStatus.CommandFailed;
                }

                var args = new DD_ZALSAREL_ESC_GET_SET_SHARPNESS_ARGS
                {
                    EscVersion = DD_ZALSAREL_ESC_SHARPNESS_INTERFACE_VERSION.ESC_SHARPNESS_INTERFACE_VERSION_1,
                    Opcode = DD_ZALSAREL_ESC_SHARPNESS_OPCODE.DD_ZALSAREL_ESC_GET_SHARPNESS,
                    TargetId = payload.DisplayId,
                };
                GFX_ESCAPE_HEADER header = GetDisplayHeader(DD_ESCAPE_FUNC.DD_ESC_GET_SET_SHARPNESS_FACTOR);

                status = DriverInterface<DD_ZALSAREL_ESC_GET_SET_SHARPNESS_ARGS>.InvokeDriverEscape(AdapterID, header, ref args, false);
                // Status is recorded even on failure. The fields below are updated only on
                // success, so on failure they keep their earlier values.
                payload.Status = status;
                if (NativeMethods.NTStatus.Success == status)
                {
                    // The driver reports these flags as integers, and only exactly 1 is read as
                    // true.
                    payload.Enable = args.Enable == 1;
                    payload.Supported = args.Supported == 1;
                    payload.SharpnessIntensity = args.SharpnessIntensity;
                }

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetDisplaySharpness. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
            }
            return status;
        }
    }
}

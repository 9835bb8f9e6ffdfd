/*
 * Connects display color settings and custom-mode queries to the legacy driver escape interface,
 * as one part of the partial EscapeCallLegacy class. Most color setters first read the current
 * driver parameters, change only the fields that the DisplayColorData controls, and send the
 * structure back, returning the driver's NTStatus. The YCbCr and color accuracy getters reduce the
 * driver's answer to a bool that stays false unless particular flags come back set. Custom-mode
 * dumping asks the driver for a mode count, then fetches one raw buffer holding the argument
 * header followed by the mode records, and unpacks and logs each record at debug level.
 * GetDisplayError turns driver custom-mode error codes into the smaller DispModeError set.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.ColorDataLegacy;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model.DisplayDataLegacy;



#pragma warning disable CA1416


namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy
{
    public partial class EscapeCallLegacy : IEscapeInterface
    {
        /// <summary>
        /// Reads the current CSC parameters before writing, so the set call carries the driver's
        /// existing configuration with only the coefficients replaced. If the read fails, that
        /// status is returned and nothing is written.
        /// </summary>
        public NativeMethods.NTStatus SetHueSaturation(DisplayColorData dispColorData)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Success;

            // Holds the nine coefficients that ValidateAndCorrect computes from hue and
            // saturation.
            float[] cscdata = new float[9];
            CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS getSetCSC = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS() {
                ulDisplayID = dispColorData.DisplayID,
                bCSCFeatureSupport = 0
            };

            // Fills stConfigParams, including eCSCMode, which decides below whether the matrix is
            // converted for YCbCr.
            status = GetHueSaturationMatrix(ref getSetCSC);
            if (status == NativeMethods.NTStatus.Success)
            {
                // Convert Hue and saturation to CSC matrix
                bool bConvertCSCToYCbCr = false;
                // Conversion is requested for every mode except CUI_ESC_eCSC_Rgb_Yuv.
                if (getSetCSC.stConfigParams.eCSCMode != CUI_ESC_CSC_COLOR_FORMAT_TYPE_EN.CUI_ESC_eCSC_Rgb_Yuv)
                {
                    bConvertCSCToYCbCr = true;
                }

                ValidateAndCorrect(dispColorData.Hue, dispColorData.Saturation, bConvertCSCToYCbCr, ref cscdata);
                // Replaces the whole coefficient array in the structure that was read back,
                // leaving its other parameters as the driver reported them.
                getSetCSC.stConfigParams.flCSCCoefecients = cscdata;

                // Calling Driver call to set the hue and sat
                status = SetHueSaturationMatrix(ref getSetCSC);
            }
            return status;
        }

        /// <summary>
        /// Brightness and contrast reach the driver through the gamma data in ColorFeatures. That
        /// data is converted into the driver layout and sent for the display in one call.
        /// </summary>
        public NativeMethods.NTStatus SetBrightnessContrast(DisplayColorData dispColorData)
        {
            CUI_ESC_SET_GAMMA_ARGS driverGammaData = new CUI_ESC_SET_GAMMA_ARGS();
            ConvertToDriverGamma(dispColorData.ColorFeatures.GammaData, ref driverGammaData);

            return SetDriverGamma(dispColorData.DisplayID, driverGammaData);
        }

        /// <summary>
        /// Always targets the YCbCr colorspace. Only the preference flag changes: 1 when YCbCrValue
        /// is true, otherwise 0, so a false value asks for the preference to be switched off rather
        /// than skipping the call.
        /// </summary>
        public NativeMethods.NTStatus SetYCbCr(DisplayColorData dispColorData)
        {
            CUI_ESC_GET_SET_COLORSPACE colorSpace = new CUI_ESC_GET_SET_COLORSPACE()
            {
                ulDisplayUID = dispColorData.DisplayID,
                eColorspace = CUI_ESC_COLORSPACE_SUPPORTED.CUI_ESC_SUPPORTS_COLORSPACE_YCbCr,
                bEnablePreference = 0
            };

            if (dispColorData.YCbCrValue == true)//if YUV is selected in UI
            {
                colorSpace.bEnablePreference = 1;
            }
            return SetColorSpace(colorSpace);
        }

        /// <summary>
        /// Returns true only when the structure comes back with bEnablePreference equal to 1. Any
        /// other value, including the initial 0, gives false.
        /// </summary>
        public bool GetYCbCr(int displayID)
        {
            bool isYCbCr = false;
            CUI_ESC_GET_SET_COLORSPACE colorSpace = new CUI_ESC_GET_SET_COLORSPACE()
            {
                ulDisplayUID = displayID,
                eColorspace = CUI_ESC_COLORSPACE_SUPPORTED.CUI_ESC_SUPPORTS_COLORSPACE_YCbCr,
                bEnablePreference = 0
            };

            GetColorSpace(displayID, ref colorSpace);
            isYCbCr = false;
            if (colorSpace.bEnablePreference == 1)
            {
                isYCbCr = true;
            }
            return isYCbCr;
        }

        /// <summary>
        /// Returns true only when three things hold: the narrow-gamut read returns Success,
        /// bIsWGFeatureSuported reads 0, and bIsGamutExpansionEnabled is 1. Every other outcome
        /// leaves the default false.
        /// </summary>
        public bool GetColorAccuracyValue(int displayID)
        {

            bool isColorAccuracy = false;
            CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG widegamut = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG()
            {
                eCSCOperationType = CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_GET_CSC_PARAMETERS,
                ulDisplayID = displayID,
                eMatrixType = CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomNarrowGamutMatrixType
            };

            // The && short-circuits, so the flag is inspected only after a successful read.
            if ((GetNarrowGamutMatrix(ref widegamut) == NativeMethods.NTStatus.Success) && (widegamut.bIsWGFeatureSuported == 0))
            {
                isColorAccuracy = widegamut.stCustomWGParams.bIsGamutExpansionEnabled == 1;
            }
            return isColorAccuracy;
        }

        /// <summary>
        /// Read-modify-write on the narrow-gamut parameters. The current values are fetched with a
        /// get request, and the same structure is then turned into a set request. If the get fails,
        /// its status is returned and no set is issued.
        /// </summary>
        public NativeMethods.NTStatus SetColorAccuracyValue(DisplayColorData dispColorData)
        {
            CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG widegamut = new CUI_ESC_GET_SET_CSC_COEFFICIENTS_ARGS_WG()
            {
                eCSCOperationType = CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_GET_CSC_PARAMETERS,
                ulDisplayID = dispColorData.DisplayID,
                eMatrixType = CUI_ESC_CSC_MATRIX_TYPE_EN.CUI_ESC_eCustomNarrowGamutMatrixType
            };


            NativeMethods.NTStatus status = GetNarrowGamutMatrix(ref widegamut);
            if (status == NativeMethods.NTStatus.Success)
            {
                // The structure is reused, so the operation type must be switched to set. The
                // other fields returned by the driver are sent back unchanged.
                widegamut.eCSCOperationType = CUI_ESC_CSC_OPERATION_TYPE.CUI_ESC_SET_CSC_PARAMETERS;
                // Gamut expansion is always cleared on this path, whichever value is requested.
                // Only bEnable follows ColorAccuracyValue.
                widegamut.stCustomWGParams.bEnableGamutExpansion = 0;
                widegamut.stCustomWGParams.bEnable = dispColorData.ColorAccuracyValue ? (byte)1 : (byte)0;
                status = SetNarrowGamutMatrix(widegamut);
            }
            return status;
        }
        /// <summary>
        /// Writes each field of a standard custom mode at debug level, between start and end marker
        /// lines.
        /// </summary>
        private void DumpStandardMode(CUI_ESC_STANDARD_CUSTOM_MODE modeInfo)
        {
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("***** Start: Basic Custom Mode Info ***** ", LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("XRes                 = " + modeInfo.usXRes.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("YRes                 = " + modeInfo.usYRes.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("Bpp Mask             = " + modeInfo.ucBppMask.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("Refresh Rate         = " + modeInfo.ucRRValue.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("Scan Type Mask       = " + modeInfo.ucScanTypeMask.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("Timing Standard      = " + modeInfo.eTimingStd.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("Under Scan Percent   = " + modeInfo.ucUnderScanPerct.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("Interlaced           = " + modeInfo.bInterlaced.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("***** End: Basic Custom Mode Info ***** ", LogLevel.Debug);
        }
        /// <summary>
        /// Writes each timing field of a detailed custom mode at debug level, between start and end
        /// marker lines.
        /// </summary>
        private void DumpDetailMode(CUI_ESC_DETAILED_CUSTOM_MODE modeInfo)
        {
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("***** Start: Advanced Custom Mode Info ***** ", LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("usHActive            = " + modeInfo.usHActive.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("usHFrontPorch        = " + modeInfo.usHFrontPorch.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("usHBackPorch         = " + modeInfo.usHBackPorch.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("usHSyncWidth         = " + modeInfo.usHSyncWidth.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("usHScanRate          = " + modeInfo.usHScanRate.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("bHSyncPolarity       = " + modeInfo.bHSyncPolarity.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("usVActive            = " + modeInfo.usVActive.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("usVFrontPorch        = " + modeInfo.usVFrontPorch.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("usVBackPorch         = " + modeInfo.usVBackPorch.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("usVSyncWidth         = " + modeInfo.usVSyncWidth.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("usVScanRate          = " + modeInfo.usVScanRate.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("bVSyncPolarity       = " + modeInfo.bVSyncPolarity.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("ucBppMask            = " + modeInfo.ucBppMask.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("ucPolarityMask       = " + modeInfo.ucPolarityMask.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("Interlaced           = " + modeInfo.bInterlaced.ToString(), LogLevel.Debug);
            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("***** End: Advanced Custom Mode Info ***** ", LogLevel.Debug);
        }
        /// <summary>
        /// The ten-element array is only an initial buffer. A successful query replaces it with one
        /// sized to the driver's mode count.
        /// </summary>
        public void DumpCustomModes(int displayID)
        {
            CUI_ESC_CUSTOM_MODE[] customModes = new CUI_ESC_CUSTOM_MODE[10];
            uint numModes = QueryCustomModesFromDriver(displayID, ref customModes);
            // The loop runs up to numModes, which is also returned on failure paths where the
            // array is not resized, so it also stops at the array length.
            for (int count = 0; count < numModes && count < customModes.Length; ++count)
            {
                // Entries whose type is neither standard nor detailed are not logged.
                if (customModes[count].eCustomModeType == CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE)
                {
                    CUI_ESC_STANDARD_CUSTOM_MODE modeInfo = customModes[count].GetStandardMode();
                    DumpStandardMode(modeInfo);
                }
                else if (customModes[count].eCustomModeType == CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE)
                {
                    CUI_ESC_DETAILED_CUSTOM_MODE modeInfo = customModes[count].GetDetailedMode();
                    DumpDetailMode(modeInfo);
                }
            }
        }

        /// <summary>
        /// Works in two phases. The first escape sends only the argument structure to learn the
        /// mode count. The second sends a raw buffer sized for the header plus every mode record.
        /// For example, with a 16-byte header, 40-byte records and 3 modes, the buffer is 136 bytes
        /// and the records start at offsets 16, 56 and 96. The return value is the count field of
        /// whichever argument copy was read last, so it can be nonzero even when the raw fetch
        /// failed.
        /// </summary>
        private uint QueryCustomModesFromDriver(int displayID, ref CUI_ESC_CUSTOM_MODE[] customModes)
        {
            CUI_ESC_GET_CUSTOM_MODES_ARGS arg = new CUI_ESC_GET_CUSTOM_MODES_ARGS()
            {
                ulDisplayID = displayID
            };

            GFX_ESCAPE_HEADER header = GetDisplayHeader(CUI_COM_FUNCTIONS.SB_ESC_GET_CUSTOM_MODES);

            // All three conditions are needed before the second phase: the escape succeeded, at
            // least one mode exists, and the driver reported no error.
            if ((DriverInterface<CUI_ESC_GET_CUSTOM_MODES_ARGS>.InvokeDriverEscape(AdapterID, header, ref arg, false) == NativeMethods.NTStatus.Success) &&
                (arg.ulNumberOfCustomModes > 0) && (arg.eReturnValue == CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_NO_ERROR))
            {
                // The caller's array is replaced here, sized to the count from the first escape.
                customModes = new CUI_ESC_CUSTOM_MODE[arg.ulNumberOfCustomModes];
                LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetCustomMode. Num Custom Modes Found = " + arg.ulNumberOfCustomModes.ToString(), LogLevel.Info);

                uint argSize = (uint)Marshal.SizeOf(typeof(CUI_ESC_GET_CUSTOM_MODES_ARGS));
                uint customModeSize = (uint)Marshal.SizeOf(typeof(CUI_ESC_CUSTOM_MODE));

                byte[] argBuffer = DriverInterface<CUI_ESC_GET_CUSTOM_MODES_ARGS>.GetByteArray(arg);

                RAWDATA rawData = new RAWDATA()
                {
                    dwSize = argSize + customModeSize * arg.ulNumberOfCustomModes
                };
                // dwSize is computed in uint and then cast to int for the allocation.
                rawData.rawData = new byte[(int)rawData.dwSize];
                // Places the serialized argument at the front of the buffer so the driver receives
                // the display ID in the request.
                Array.Copy(argBuffer, rawData.rawData, (long)argSize);
                if (GetRawData(CUI_COM_FUNCTIONS.SB_ESC_GET_CUSTOM_MODES, ref rawData) == NativeMethods.NTStatus.Success)
                {
                    // Re-reads the header from the returned buffer. The loop below therefore uses
                    // the count from the second escape.
                    Array.Copy(rawData.rawData, 0, argBuffer, (long)0, argSize);
                    arg = DriverInterface<CUI_ESC_GET_CUSTOM_MODES_ARGS>.GetStructure(argBuffer);

                    byte[] customMode = new byte[customModeSize];
                    int offset = (int)argSize;
                    for (int count = 0; count < arg.ulNumberOfCustomModes; ++count)
                    {
                        // Each record is copied into a scratch buffer of exactly one record's size
                        // before it is converted to a structure.
                        Array.Copy(rawData.rawData, offset, customMode, 0, customModeSize);
                        CUI_ESC_CUSTOM_MODE customModeInfo = DriverInterface<CUI_ESC_CUSTOM_MODE>.GetStructure(customMode);
                        if (customModeInfo.eCustomModeType == CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_STANDARD_CUSTOM_MODE_TYPE)
                        {
                            // Standard and detailed records are stored at their own index. An
                            // unrecognised type leaves that slot at its default value and is only
                            // logged.
                            customModes[count] = customModeInfo;
                        }
                        else if (customModeInfo.eCustomModeType == CUI_ESC_CUSTOM_MODE_TYPE.CUI_ESC_DETAILED_CUSTOM_MODE_TYPE)
                        {
                            customModes[count] = customModeInfo;
                        }
                        else
                        {
                            LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetCustomMode. invalid Custom mode retreived from Driver", LogLevel.Debug);
                        }
                        // The offset advances by one record size whether or not the record was
                        // kept, so later records stay aligned.
                        offset = offset + (int)customModeSize;
                    }
                }
            }
            else
            {
                // The error code is logged only when it is not NO_ERROR. A failed escape, or zero
                // modes with no error, logs nothing.
                if (arg.eReturnValue != CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_NO_ERROR)
                {
                    LoggingServices.Instance.WriteLine<DriverEscapeBuilder>("GetCustomMode. Error Code = " + arg.eReturnValue.ToString(), LogLevel.Debug);
                }
            }

            return arg.ulNumberOfCustomModes;
        }

        /// <summary>
        /// Groups driver codes as follows. Existing standard, detailed or matching modes become
        /// ModeExists. Unsupported refresh rate or timing becomes ModeNotSupported. Invalid
        /// parameter, insufficient memory or undefined code becomes BadMode. NO_ERROR becomes
        /// Successful.
        /// </summary>
        private DispModeError GetDisplayError(CUI_ESC_CUSTOMMODE_ERRORCODES driverError)
        {
            // Any code not listed in the switch falls through to this default of Failed.
            DispModeError dispError = DispModeError.Failed;
            switch (driverError)
            {
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_STANDARD_CUSTOM_MODE_EXISTS:
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_DETAILED_CUSTOM_MODE_EXISTS:
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_NON_CUSTOM_MATCHING_MODE_EXISTS:
                    dispError = DispModeError.ModeExists;
                    break;
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_UNSUPPORTED_REFRESH_RATE:
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_UNSUPPORTED_TIMING:
                    dispError = DispModeError.ModeNotSupported;
                    break;
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_INVALID_PARAMETER:
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_INSUFFICIENT_MEMORY:
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_UNDEFINED_ERROR_CODE:
                    dispError = DispModeError.BadMode;
                    break;
                case CUI_ESC_CUSTOMMODE_ERRORCODES.CUI_ESC_CUSTOMMODE_NO_ERROR:
                    dispError = DispModeError.Successful;
                    break;
            }
            return dispError;
        }
    }
}

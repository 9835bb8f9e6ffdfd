/*
 * Keeps a per-display cache of color settings and pushes changes to the graphics driver through
 * escape interfaces, saving some values in the backend database. GetDisplayColorFeatures builds a
 * cache entry the first time a display ID is seen, or rebuilds it when overwrite is set. The entry
 * is built from driver queries plus fixed starting values, and every setter works only on displays
 * already in that cache. Each setter resolves the display UID string to a numeric ID, edits the
 * matching entry in an array copy of the cache, calls the driver, and then replaces the cache list
 * with that array. Brightness and contrast become 16-bit gamma ramp entries in CalculateGammaRamp
 * before being sent. ValidateBrightnessContrastGamma compares the driver's current ramp against
 * the cached one.
 */
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.DataAccessService;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System;
using System.Collections.Generic;
using System.Linq;
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Color
{
    /// <summary>
    /// Display color settings
    /// </summary>
    public static class DisplayColor
    {
        /// <summary>
        /// Temporary location for gamma cache list
        /// </summary>
        static List<DisplayColorData> _colorData = new List<DisplayColorData>();

        /// <summary>
        /// Maximum gamma ramp value for brightness,contrast
        /// </summary>
        private const uint MAX_GAMMA_RAMP_VALUE = 65535;

        /// <summary>
        /// Property to store default gamma value
        /// </summary>
        public static long MAIN_GAMMA_DEFAULT { get; private set; }

        /// <summary>
        /// Storing and retreiving the display Color Data
        /// </summary>
        /// <param name="displayID"></param>
        /// <returns></returns>
        public static DisplayColorFeatureData InitDisplayColorFeatures(int displayID, DCVideoOutputTechnology monitorType, bool overwrite)
        {
            // Reuses the cached entry unless overwrite is true, in which case the driver is
            // queried again; if a driver query throws, the returned data may be only partly
            // filled.
            DisplayColorData display = GetDisplayColorFeatures(displayID, overwrite);
            DisplayColorFeatures disFeat = display.ColorFeatures;
            DisplayColorFeatureData displayFeatures = new DisplayColorFeatureData();

            displayFeatures.HueSaturationSupported = disFeat.HueSaturationSupported;
            displayFeatures.YCbCrSupport = disFeat.YCbCrSupport;
            displayFeatures.YCbCrEnablePreference = disFeat.YCbCrEnablePreference;
            // The narrow-gamut flag is reported as color accuracy support and the wide-gamut flag
            // as color gamut support.
            displayFeatures.ColorAccuracySupported = disFeat.NarrowGamutSupported;
            displayFeatures.ColorGamutSupported = disFeat.WideGamutSuported;

            // LACE is offered only for internal panels; for any other output type LACESupported
            // and LACEValue keep the values a new DisplayColorFeatureData starts with.
            if (disFeat.DisplayLACESupported && monitorType == DCVideoOutputTechnology.Internal)
            {
                displayFeatures.LACESupported = true;
                displayFeatures.LACEValue = display.LACEValue;
            }

            //retrieve saturation from DB
            var dbSaturation = new DisplayColorTable() { DisplayId = displayID, SubType = (int)DBColorProperty.COLOR_SATURATION };
            // Each lookup blocks until the database answers. A null result, or one whose DisplayId
            // is not positive, leaves the field at its initial value. A stored value is truncated
            // to int, so 12.7 becomes 12.
            var sResult = DataAccessManager.Instance.BackendDatabase.DisplayDataRetrievalAsync(dbSaturation).GetAwaiter().GetResult();
            if (sResult?.DisplayId > 0)
                displayFeatures.SaturationValue = (int)sResult.Value;
            //retrieve hue from DB
            var dbHue = new DisplayColorTable() { DisplayId = displayID, SubType = (int)DBColorProperty.COLOR_HUE };
            var hResult = DataAccessManager.Instance.BackendDatabase.DisplayDataRetrievalAsync(dbHue).GetAwaiter().GetResult();
            if (hResult?.DisplayId > 0)
                displayFeatures.HueValue = (int)hResult.Value;
            //retrieve color gamut expansionlevel from DB
            var dbCGExpansionLevel = new DisplayColorTable() { DisplayId = displayID, SubType = (int)DBColorProperty.COLOR_GAMUT_EXPANSION_LEVEL };
            var CGResult = DataAccessManager.Instance.BackendDatabase.DisplayDataRetrievalAsync(dbCGExpansionLevel).GetAwaiter().GetResult();
            // The gamut level reported here comes only from the database; the cached
            // ColorGamutExpansionLevel is not read.
            if (CGResult?.DisplayId > 0)
                displayFeatures.ColorGamutValue = (int)CGResult.Value;

            // The payload was filled when the cache entry was built, by
            // OverrideOutputFormat.GetSupportedEncoderAndBPC.
            displayFeatures.OutputFormatPayload = display.OverrideOutputFormat;

            return displayFeatures;
        }

        /// <summary>
        /// Returns the DisplayColorFeatures json based on displayUID
        /// </summary>
        /// <param name="displayUID"></param>
        /// <returns></returns>
        public static string GetDisplayColorFeatures(int displayUID)
        {
            // Builds the entry only if none is cached; otherwise it serializes the cached entry as
            // last edited by the setters, not a fresh driver reading.
            return JsonConvert.SerializeObject(GetDisplayColorFeatures(displayUID, false));
        }

        /// <summary>
        /// Returns the DisplayColorFeatures based on displayUID
        /// </summary>
        /// <param name="displayUID"></param>
        /// <returns></returns>
        public static DisplayColorData GetDisplayColorFeatures(int displayUID, bool overwrite = false)
        {
            // Starts as a new instance so callers get a non-null object even when a driver query
            // below throws.
            DisplayColorData screenShotInfo = new DisplayColorData();
            bool foundDisplay = false;
            try
            {
                foreach (DisplayColorData screen in _colorData)
                {
                    if (screen.DisplayID == displayUID)
                    {
                        //Checking value of overwrite as display color features might change when OEM preferences are updated
                        //Eg: Hue based saturation might get updated
                        if (overwrite)
                        {
                            // The removal is followed at once by break, so the enumerator is never
                            // advanced after the list changes; foundDisplay stays false and the
                            // entry is rebuilt below.
                            _colorData.Remove(screen);
                            break;
                        }
                        foundDisplay = true;
                        screenShotInfo = screen;
                        break;
                    }
                }

                if (!foundDisplay)
                {
                    // If any driver query here throws, the catch logs it and the half-built entry
                    // is returned without being added to the cache, so the next call queries the
                    // driver again.
                    IEscapeInterface escapeInt = new EscapeCall().GetEscapeInterface(displayUID);
                    screenShotInfo.DisplayID = displayUID;
                    screenShotInfo.ColorFeatures = escapeInt.GetDisplayColorsFeatures(displayUID);

                    //Intializes display properties
                    screenShotInfo.Brightness.lRed = screenShotInfo.Brightness.lGreen = screenShotInfo.Brightness.lBlue = 0;
                    // Together with brightness 0 above, contrast 50 and gamma 100 are the neutral
                    // inputs of CalculateGammaRamp: slope 1 and exponent 1, which yield an
                    // identity ramp.
                    screenShotInfo.Contrast.lRed = screenShotInfo.Contrast.lGreen = screenShotInfo.Contrast.lBlue = 50;
                    screenShotInfo.Gamma.lRed = screenShotInfo.Gamma.lGreen = screenShotInfo.Gamma.lBlue = 100;
                    screenShotInfo.Saturation = 0;
                    screenShotInfo.Hue = 0;
                    screenShotInfo.YCbCrValue = escapeInt.GetYCbCr(displayUID);
                    screenShotInfo.ColorAccuracyValue = escapeInt.GetColorAccuracyValue(displayUID);
                    // A new entry starts at gamut expansion level 5 until
                    // SetHueSaturationColorGamut changes it.
                    screenShotInfo.ColorGamutExpansionLevel = 5;

                    //Lace Properties
                    screenShotInfo.ColorFeatures.DisplayLACESupported = escapeInt.IsLaceSupported();
                    // IsLaceSupported overwrites the DisplayLACESupported flag that came with
                    // GetDisplayColorsFeatures above, and InitDisplayColorFeatures reads the
                    // overwritten value.
                    screenShotInfo.LACEValue = escapeInt.GetLace();

                    screenShotInfo.OverrideOutputFormat = OverrideOutputFormat.GetSupportedEncoderAndBPC(displayUID);

                    // Reached only when every driver query above succeeded.
                    _colorData.Add(screenShotInfo);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetDisplayColorFeatures. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error, null, LogFilters.None);
            }
            return screenShotInfo;
        }

        /// <summary>
        /// Check that the driver gamma ramp matches the cached gamma ramp
        /// </summary>
        public static bool ValidateBrightnessContrastGamma(string displayUID)
        {
            bool validGamma = true;
            try
            {
                // Any exception from resolving the ID, from the driver calls or from the
                // comparison is caught and reported as false.
                var displayId = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                IEscapeInterface escapeInt = new EscapeCall().GetEscapeInterface(displayId);

                // The ramp the driver holds now, compared below against the ramp stored in the
                // cache when the entry was built or last recalculated.
                GCP_Gamma gcpGamma = escapeInt.GetDisplayColorsFeatures(displayId).GammaData;
                // If no cached entry has this ID, the comparison runs against this freshly
                // constructed GCP_Gamma.
                GCP_Gamma originalGamma = new GCP_Gamma();
                foreach (DisplayColorData colorData in _colorData)
                {
                    DisplayColorData data = colorData;
                    if (data.DisplayID == displayId)
                    {
                        originalGamma = data.ColorFeatures.GammaData;
                        break;
                    }
                }

                // All 1024 entries of each channel are compared, Blue then Red then Green, with no
                // early exit; a single differing entry in any channel makes the result false.
                for (int iTemp = 0; iTemp < 1024; iTemp++)
                {
                    if (gcpGamma.Blue[iTemp] != originalGamma.Blue[iTemp])
                    {
                        validGamma = false;
                    }
                }

                for (int iTemp = 0; iTemp < 1024; iTemp++)
                {
                    if (gcpGamma.Red[iTemp] != originalGamma.Red[iTemp])
                    {
                        validGamma = false;
                    }
                }

                for (int iTemp = 0; iTemp < 1024; iTemp++)
                {
                    if (gcpGamma.Green[iTemp] != originalGamma.Green[iTemp])
                    {
                        validGamma = false;
                    }
                }
            }
            catch (Exception)
            {
                validGamma = false;
            }

            return validGamma;
        }

        /// <summary>
        /// Set Brightness and Contrast
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="strValues"></param>
        public static void SetBrightnessContrast(string displayUID, string strValues)
        {
            try
            {
                // strValues must be JSON for DisplayBrightnessContrast; malformed input throws
                // here, is logged, and leaves both cache and driver untouched.
                DisplayBrightnessContrast recievedBrightnessContrast = JsonConvert.DeserializeObject<DisplayBrightnessContrast>(strValues);

                var displayId = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                // IsDisplayIDValid returns -1 for an unknown UID and nothing happens then; a valid
                // ID with no cache entry also changes nothing, because only cached displays are
                // updated.
                if (displayId != -1)
                {
                    // Edits go into an array copy and the list is rebuilt from it at the end, so
                    // the cache holds the changed entry whether DisplayColorData is a class or a
                    // struct.
                    DisplayColorData[] colorData = _colorData.ToArray();
                    for (int iCntr = 0; iCntr < colorData.Length; iCntr++)
                    {
                        if (colorData[iCntr].DisplayID == displayId)
                        {
                            colorData[iCntr].Brightness = recievedBrightnessContrast.Brightness;
                            colorData[iCntr].Contrast = recievedBrightnessContrast.Contrast;
                            // LoadDefault asks for a one-time default ramp: the ramp is reset,
                            // usValidEntries is set to 256, the new values are applied and sent,
                            // and the flag is cleared so later calls take the plain path.
                            if (colorData[iCntr].ColorFeatures.GammaData.LoadDefault)
                            {
                                // GenerateDefaultGammaRamp fills entries 0 to 255 of each plane
                                // with level << 8; CalculateGammaRamp then rewrites those same 256
                                // entries from the cached brightness, contrast and gamma.
                                GenerateDefaultGammaRamp(ref colorData[iCntr].ColorFeatures.GammaData);
                                colorData[iCntr].ColorFeatures.GammaData.usValidEntries = 256;
                                CalculateGammaRamp(ref colorData[iCntr].ColorFeatures.GammaData, colorData[iCntr]);
                                IEscapeInterface escapeIntTemp = new EscapeCall().GetEscapeInterface(displayId);
                                escapeIntTemp.SetBrightnessContrast(colorData[iCntr]);

                                colorData[iCntr].ColorFeatures.GammaData.LoadDefault = false;//Turn off flag after setting the changes
                                break;
                            }
                            // Plain path: recompute 256 entries per channel from the new
                            // brightness and contrast and the cached gamma, then send the whole
                            // entry to the driver.
                            CalculateGammaRamp(ref colorData[iCntr].ColorFeatures.GammaData, colorData[iCntr]);
                            IEscapeInterface escapeInt = new EscapeCall().GetEscapeInterface(displayId);
                            escapeInt.SetBrightnessContrast(colorData[iCntr]);
                            break;
                        }
                    }
                    // Rebuilt even when no entry matched, in which case its contents are the same
                    // as before.
                    _colorData = colorData.ToList();
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"SetBrightnessContrast. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error, null, LogFilters.None);
            }
        }

        /// <summary>
        /// Set Hue and Saturation
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="hue"></param>
        /// <param name="saturation"></param>
        public static NativeMethods.NTStatus SetHueSaturation(string displayUID, float hue, float saturation)
        {
            // Stays Unsuccessful when the UID is invalid, when no cache entry matches, or when an
            // exception is thrown before the driver call returns.
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Unsuccessful;
            try
            {
                var displayId = -1;
                displayId = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                if (displayId != -1)
                {
                    DisplayColorData[] colorData = _colorData.ToArray();
                    for (int iCntr = 0; iCntr < colorData.Length; iCntr++)
                    {
                        if (colorData[iCntr].DisplayID == displayId)
                        {
                            // Negative hue is wrapped once for the cache and driver, so -30
                            // becomes 330; a value below -360, such as -400, stays negative (-40).
                            colorData[iCntr].Hue = hue >= 0 ? hue : hue + 360;
                            colorData[iCntr].Saturation = saturation;

                            IEscapeInterface escapeInt = new EscapeCall().GetEscapeInterface(displayId);
                            status = escapeInt.SetHueSaturation(colorData[iCntr]);

                            // The database receives the hue as passed in, before wrapping, so -30
                            // is stored as -30; saturation is stored unchanged.
                            DisplayColorTable color_table = new DisplayColorTable() { DisplayId = displayId, SubType = (int)DBColorProperty.COLOR_HUE, Value = hue };
                            DisplayColorTable saturation_table = new DisplayColorTable() { DisplayId = displayId, SubType = (int)DBColorProperty.COLOR_SATURATION, Value = saturation };

                            // Both saves block and run in order. If one throws, the catch skips
                            // the list rebuild below, although the driver change has already been
                            // made, and the driver's status is still returned.
                            DataAccessManager.Instance.BackendDatabase.DisplayColorDataHSYSaveAsync(color_table).GetAwaiter().GetResult();
                            DataAccessManager.Instance.BackendDatabase.DisplayColorDataHSYSaveAsync(saturation_table).GetAwaiter().GetResult();
                            break;
                        }
                    }
                    _colorData = colorData.ToList();
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"SetHueSaturation. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error, null, LogFilters.None);
            }
            return status;
        }

        public static NativeMethods.NTStatus SetYCbCr(string displayUID, bool value)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Unsuccessful;
            try
            {
                var displayId = -1;
                displayId = DisplayManager.Instance.IsDisplayIDValid(displayUID);

                if (displayId != -1)
                {
                    DisplayColorData[] colorData = _colorData.ToArray();
                    for (int iCntr = 0; iCntr < colorData.Length; iCntr++)
                    {
                        if (colorData[iCntr].DisplayID == displayId)
                        {
                            colorData[iCntr].YCbCrValue = value;

                            IEscapeInterface escapeInt = new EscapeCall().GetEscapeInterface(displayId);
                            // The driver's status is assigned before the save, so a failing save
                            // still returns it after logging.
                            status = escapeInt.SetYCbCr(colorData[iCntr]);

                            // The flag is stored in the database as 1 for true and 0 for false.
                            var ycbcr_table = new DisplayColorTable() { DisplayId = displayId, SubType = (int)DBColorProperty.YCBCR, Value = value ? 1 : 0 };
                            DataAccessManager.Instance.BackendDatabase.DisplayColorDataHSYSaveAsync(ycbcr_table).GetAwaiter().GetResult();
                            break;
                        }
                    }
                    _colorData = colorData.ToList();
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"SetYCbCr. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error, null, LogFilters.None);
            }
            return status;
        }

        public static void SetColorAccuracy(string displayUID, bool value)
        {
            try
            {
                var displayId = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                if (displayId != -1)
                {
                    DisplayColorData[] colorData = _colorData.ToArray();
                    for (int iCntr = 0; iCntr < colorData.Length; iCntr++)
                    {
                        if (colorData[iCntr].DisplayID == displayId)
                        {
                            colorData[iCntr].ColorAccuracyValue = value;

                            IEscapeInterface escapeInt = new EscapeCall().GetEscapeInterface(displayId);
                            // Only the cache and the driver are updated; this setter writes
                            // nothing to the database and returns no status.
                            escapeInt.SetColorAccuracyValue(colorData[iCntr]);
                            break;
                        }
                    }
                    _colorData = colorData.ToList();
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"SetColorAccuracy. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error, null, LogFilters.None);
            }
        }

        /// <summary>
        /// Set Hue and Saturation based on color gamut
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="hue"></param>
        /// <param name="saturation"></param>
        public static void SetHueSaturationColorGamut(string displayUID, float hue, float saturation, int gamutExpansionLevel)
        {
            try
            {
                var displayId = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                if (displayId != -1)
                {
                    DisplayColorData[] colorData = _colorData.ToArray();
                    for (int iCntr = 0; iCntr < colorData.Length; iCntr++)
                    {
                        if (colorData[iCntr].DisplayID == displayId)
                        {
                            // Hue is cached wrapped into 0..360, as in SetHueSaturation.
                            colorData[iCntr].Hue = hue >= 0 ? hue : hue + 360;
                            colorData[iCntr].Saturation = saturation;
                            // The new level is cached in the entry before both driver calls
                            // receive it.
                            colorData[iCntr].ColorGamutExpansionLevel = gamutExpansionLevel;

                            IEscapeInterface escapeInt = new EscapeCall().GetEscapeInterface(displayId);
                            // The wide-gamut call comes before the plain hue/saturation call, both
                            // with the same updated entry. No status is returned, and only the
                            // gamut level is saved to the database, not hue or saturation.
                            escapeInt.SetHueSaturationWG(colorData[iCntr]);
                            escapeInt.SetHueSaturation(colorData[iCntr]);

                            var color_gamutDetails = new DisplayColorTable() { DisplayId = displayId, SubType = (int)DBColorProperty.COLOR_GAMUT_EXPANSION_LEVEL, Value = gamutExpansionLevel };
                            DataAccessManager.Instance.BackendDatabase.DisplayColorDataHSYSaveAsync(color_gamutDetails).GetAwaiter().GetResult();
                            break;
                        }
                    }
                    _colorData = colorData.ToList();
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"SetColorAccuracy. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error, null, LogFilters.None);
            }
        }

        /// <summary>
        /// Generate Default Gamma Ramp
        /// </summary>
        /// <param name="gammaBuffer"></param>
        static private void GenerateDefaultGammaRamp(ref GCP_Gamma gammaBuffer)
        {
            try
            {
                int iTemp = 0;
                int iLocal = 0;
                int iBrightnessRed, iContrastRed;
                double setValRed, setGamRed, yIdelRed, yFinalRed, yRatioRed;
                double setValBlue, setValGreen, maxValue, actualVal;

                // Inputs are fixed: gamma 100 over maxValue 100 gives exponent 1, and brightness 0
                // with contrast 50 gives slope 1 and offset 0, so the zero guard below never fires
                // here.
                maxValue = 100;
                iBrightnessRed = 0; //Brightness 
                iContrastRed = 50;  //Contrast 
                setValRed = (double)maxValue;
                if (setValRed.Equals(0))
                    setValRed = 1.0;
                setGamRed = (double)(100) / setValRed;//Desktop gamma
                setValBlue = (double)iBrightnessRed;
                setValGreen = (double)iContrastRed;
                // Contrast maps to a slope. 50 gives 1. Below 50 the slope falls linearly to 0 at
                // contrast 0, so 25 gives 0.5. Above 50 it rises by 4 per 50 steps, so 75 gives
                // 3.0 and 100 gives 5.0.
                iLocal = (int)((int)setValGreen - 50);
                if (iLocal == 0)
                    yIdelRed = 1.0;
                else if (iLocal < 0)
                    yIdelRed = 1.0 - ((double)Math.Abs(iLocal) / 50);
                else
                    yIdelRed = 1.0 + ((double)4.0 * iLocal / 50);

                uint yFinalGlobalRed;
                //Calculate Red values of Gamma Ramp
                for (iTemp = 0; iTemp < 256; iTemp++)
                {
                    // With slope 1 and offset 0 each level stays iTemp. Pow(x, 1) / x is 1. At
                    // iTemp 0 the divisor is swapped to 1, so the ratio is 0 instead of a division
                    // by zero.
                    yFinalGlobalRed = (uint)(iTemp * yIdelRed + setValBlue);
                    actualVal = yFinalGlobalRed / 255.0;
                    yFinalRed = Math.Pow(actualVal, setGamRed);
                    if (actualVal.Equals(0))
                        actualVal = 1.0;
                    yRatioRed = yFinalRed / actualVal;
                    yFinalGlobalRed = (uint)(yFinalGlobalRed * yRatioRed);
                    if (yFinalGlobalRed < 0)
                        yFinalGlobalRed = 0;
                    else if (yFinalGlobalRed > 255)
                        yFinalGlobalRed = 255;
                    // The same 8-bit value is written to all three planes and shifted into the
                    // high byte, so level 128 becomes 32768 and level 255 becomes 65280.
                    for (iLocal = 0; iLocal < 3; iLocal++)
                    {
                        if (iLocal == 0)//Red Plane
                        {
                            gammaBuffer.Red[iTemp] = yFinalGlobalRed;
                            gammaBuffer.Red[iTemp] = gammaBuffer.Red[iTemp] << 8;
                        }
                        else if (iLocal == 1)//Green Plane
                        {
                            gammaBuffer.Green[iTemp] = yFinalGlobalRed;
                            gammaBuffer.Green[iTemp] = gammaBuffer.Green[iTemp] << 8;
                        }
                        else//Blue Plane
                        {
                            gammaBuffer.Blue[iTemp] = yFinalGlobalRed;
                            gammaBuffer.Blue[iTemp] = gammaBuffer.Blue[iTemp] << 8;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GenerateDefaultGammaRamp. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error, null, LogFilters.None);
            }
        }

        /// <summary>
        /// To calculate Gamma Ramp
        /// </summary>
        /// <param name="gammaBuffer"></param>
        static private void CalculateGammaRamp(ref GCP_Gamma gammaBuffer, DisplayColorData desktopGamma)
        {
            try
            {
                double actGamma = 1.0, iBrightness = 0.0, iContrast = 0.0;
                // Walks the Colors values from Red to Blue, taking each channel's gamma,
                // brightness and contrast from the switch. Exactly 256 entries per channel are
                // written whatever usValidEntries says.
                for (Colors iTemp = Colors.Red; iTemp <= Colors.Blue; iTemp++)
                {
                    switch (iTemp)
                    {
                        case Colors.Red:
                            actGamma = desktopGamma.Gamma.lRed;
                            iBrightness = desktopGamma.Brightness.lRed;
                            iContrast = desktopGamma.Contrast.lRed;
                            break;
                        case Colors.Green:
                            actGamma = desktopGamma.Gamma.lGreen;
                            iBrightness = desktopGamma.Brightness.lGreen;
                            iContrast = desktopGamma.Contrast.lGreen;
                            break;
                        case Colors.Blue:
                            actGamma = desktopGamma.Gamma.lBlue;
                            iBrightness = desktopGamma.Brightness.lBlue;
                            iContrast = desktopGamma.Contrast.lBlue;
                            break;
                    }
                    if (actGamma.Equals(0))
                        actGamma = 1.0;
                    // Cached gamma is an exponent scaled by 100: 100 gives exponent 1, 200 gives
                    // 0.5, 50 gives 2; a stored 0 is treated as 1, which gives exponent 100.
                    double dSetGam = 100.0 / actGamma;
                    var dLocal = (int)(iContrast - 50);
                    // Same contrast slope as in GenerateDefaultGammaRamp; contrast is truncated to
                    // int first, and contrast 60 gives 1 + 4 * 10 / 50 = 1.8.
                    double yIdel = dLocal == 0 ? 1.0 : dLocal < 0 ? 1.0 - (Math.Abs(dLocal) / 50.0) : 1.0 + (4.0 * dLocal / 50);

                    for (int iCntr = 0; iCntr < 256; iCntr++)
                    {
                        // With brightness 0, contrast 50 and gamma 100, entry 128 stays 128, is
                        // scaled to 32768, becomes 32768.5 and is stored as 32768; entry 255 ends
                        // as 65280. With contrast 75 (slope 3), entry 100 gives 300 and then
                        // 76800, which is clamped to 65535.
                        double yFinal = iCntr * yIdel + iBrightness;        //Colordepth*Contrast + Brightness to OS gamma ramp value to provide contrast and brightness by changing slopes
                        yFinal = 255 * Math.Pow(yFinal / 255.0, dSetGam);   //New gamma ramp value = yFinal ^ desktop gamma.
                        yFinal *= (MAX_GAMMA_RAMP_VALUE + 1) / (255.0 + 1); //GCP gamma RAMP value of 1024 entries provide intraction of2 entries with single calculation and these alternation is based on left shift.
                                                                            //To avoid alteration we multlpy each value of 255 color depth by 256 to create 255 buckets with gamma ramp value calculation 
                        yFinal += .5;                                       //Rounding up the 255 bucket value
                        // Clamping keeps the value inside the ushort range. With exponent 1,
                        // negative brightness pushes low entries below zero: brightness -50 at
                        // entry 10 gives -40, then -10239.5, which is stored as 0.
                        if (yFinal > MAX_GAMMA_RAMP_VALUE)
                            yFinal = MAX_GAMMA_RAMP_VALUE;

                        if (yFinal < 0)
                            yFinal = 0.0;
                        // The cast truncates toward zero, so together with the added 0.5 a
                        // positive value is rounded to the nearest integer.
                        long final = (long)yFinal;
                        switch (iTemp)
                        {
                            case Colors.Red:
                                gammaBuffer.Red[iCntr] = (ushort)final;
                                break;
                            case Colors.Green:
                                gammaBuffer.Green[iCntr] = (ushort)final;
                                break;
                            case Colors.Blue:
                                gammaBuffer.Blue[iCntr] = (ushort)final;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"CalculateGammaRamp. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error, null, LogFilters.None);
            }
        }

        /// <summary>
        /// To Get Lace Value
        /// </summary>
        private static bool GetLaceValue()
        {
            try
            {
                // Uses the escape interface without a display ID; any failure is logged and
                // reported as false.
                IEscapeInterface escapeInt = new EscapeCall().GetEscapeInterface();
                return escapeInt.GetLace();
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetLaceValue. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error, null, LogFilters.None);
                return false;
            }
        }

        /// <summary>
        /// To Get YCbCr Value
        /// </summary>
        private static bool GetYCbCr(string displayUID)
        {
            try
            {
                // Returns false for an unknown UID and for a logged failure as well as for YCbCr
                // being off, so false alone does not tell these cases apart.
                var display_id = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                if (display_id != -1)
                {
                    IEscapeInterface escapeInt = new EscapeCall().GetEscapeInterface(display_id);
                    return escapeInt.GetYCbCr(display_id);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetYCbCr. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error, null, LogFilters.None);
            }
            return false;
        }

        private static bool GetColorAccuracy(string displayUID)
        {
            try
            {
                // As in GetYCbCr, an unknown UID or a logged failure returns false, the same as
                // the driver reporting color accuracy off.
                var display_id = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                if (display_id != -1)
                {
                    IEscapeInterface escapeInt = new EscapeCall().GetEscapeInterface(display_id);
                    return escapeInt.GetColorAccuracyValue(display_id);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"GetColorAccuracy. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error, null, LogFilters.None);
            }
            return false;
        }
    }
}

/*
 * Keeps a per-display cache of colour settings, builds it from driver queries, and pushes user
 * changes for brightness, contrast, hue, saturation, YCbCr, colour accuracy and gamut expansion
 * back to the driver. GetDisplayColorFeatures must have cached an entry for a display before any
 * setter can act on it; a setter that finds no entry calls nothing and, where it returns a status,
 * returns Unsuccessful. Each setter checks the display string through DisplayManager, changes the
 * cached entry, and then calls the driver through EscapeCall. Some setters also save the new value
 * to the backend database, and InitDisplayColorFeatures reads those saved values back for the
 * colour tab. Brightness and contrast reach the driver as a 16-bit gamma ramp built by
 * CalculateGammaRamp, and ValidateBrightnessContrastGamma compares the driver's current ramp with
 * the ramp captured when the cache entry was made.
 */
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.DataAccessService;
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Color
{
    /// <summary>
    /// Per-display colour state is held in _colorData, one entry per display ID, filled by
    /// GetDisplayColorFeatures and updated in place by the setters before each driver call.
    /// </summary>
    public static class DisplayColor
    {
        /// <summary>
        /// Upper clamp for ramp entries in CalculateGammaRamp, equal to the largest ushort, so the
        /// later ushort cast never wraps.
        /// </summary>
        private const uint MAX_GAMMA_RAMP_VALUE = 65535U;
        /// <summary>
        /// GetDisplayColorFeatures keeps at most one entry per display ID here: it returns an
        /// existing entry, or removes it first when overwrite is set. The setters replace this list
        /// reference after each update.
        /// </summary>
        private static List<DisplayColorData> _colorData = new List<DisplayColorData>();
        /// <summary>
        /// Holds the ramp the driver reported when the cache entry was built. It is a JSON
        /// round-trip copy, so later in-place edits of ColorFeatures.GammaData do not reach it. On
        /// an overwrite it is replaced with whatever ramp the driver reports at that moment.
        /// </summary>
        private static Dictionary<int, GCP_Gamma> _defaultGamma = new Dictionary<int, GCP_Gamma>();
        public static long MAIN_GAMMA_DEFAULT { get; private set; }

        /// <summary>
        /// OeM supported ncessary information to display color tab
        /// </summary>
        /// <param name="displayID"></param>
        /// <param name="monitorType"></param>
        /// <param name="overwrite"></param>
        /// <returns>DisplayColorFeatures with some feature set values</returns>
        public static DisplayColorFeatureData InitDisplayColorFeatures(int displayID, DCVideoOutputTechnology monitorType, bool overwrite)
        {
            // Returns the cached entry unless overwrite forces a fresh driver query. The
            // capability flags and LACE value below come from that entry, not from the database.
            var colorDataFeatures = DisplayColor.GetDisplayColorFeatures(displayID, overwrite);

            var colorFeatures = colorDataFeatures.ColorFeatures;
            var displayColorFeatureData = new DisplayColorFeatureData();
            displayColorFeatureData.HueSaturationSupported = colorFeatures.HueSaturationSupported;
            displayColorFeatureData.YCbCrSupport = colorFeatures.YCbCrSupport;
            displayColorFeatureData.YCbCrEnablePreference = colorFeatures.YCbCrEnablePreference;
            // Colour accuracy is reported from the narrow-gamut flag and colour gamut from the
            // wide-gamut flag.
            displayColorFeatureData.ColorAccuracySupported = colorFeatures.NarrowGamutSupported;
            displayColorFeatureData.ColorGamutSupported = colorFeatures.WideGamutSuported;
            // LACE is reported only for internal displays that the driver says support it.
            if(colorFeatures.DisplayLACESupported && monitorType == DCVideoOutputTechnology.Internal)
            { 
                displayColorFeatureData.LACESupported = true;
                displayColorFeatureData.LACEValue = colorDataFeatures.LACEValue;
            }
            // Each saved setting is looked up by display ID and subtype. A result counts as found
            // only when it is non-null and its DisplayId is above 0, because a null result makes
            // the ?. comparison false. Values not found keep the defaults of
            // DisplayColorFeatureData.
            var getHueValue = new DisplayColorTable() { DisplayId = displayID, SubType = (int)DisplayMonitorBackendOperation.Saturation };
            var saveDisplayData = DataAccessManager.Instance.BackendDatabase.DisplayDataRetrievalAsync(getHueValue).GetAwaiter().GetResult();
            if (saveDisplayData?.DisplayId > 0)
            {
                // The int cast drops any fractional part of the stored value.
                displayColorFeatureData.SaturationValue = (int)saveDisplayData.Value;
            }

            getHueValue = new DisplayColorTable() { DisplayId = displayID, SubType = (int)DisplayMonitorBackendOperation.HueValue };
            var saveHueData = DataAccessManager.Instance.BackendDatabase.DisplayDataRetrievalAsync(getHueValue).GetAwaiter().GetResult();
            if (saveHueData?.DisplayId > 0)
            {
                // Gives the hue as saved by SetHueSaturation, which may be negative. The cached
                // Hue holds the wrapped 0..360 form instead.
                displayColorFeatureData.HueValue = (int)saveHueData.Value;
            }

            getHueValue = new DisplayColorTable() { DisplayId = displayID, SubType = (int)DisplayMonitorBackendOperation.ColorGamutExpansionLevel };
            var saveColorGamutData = DataAccessManager.Instance.BackendDatabase.DisplayDataRetrievalAsync(getHueValue).GetAwaiter().GetResult();
            if (saveColorGamutData?.DisplayId > 0)
            {
                // Comes from SetHueSaturationColorGamut, the only shown setter that saves this
                // subtype.
                displayColorFeatureData.ColorGamutValue = (int)saveColorGamutData.Value;
            }
            displayColorFeatureData.OutputFormatPayload = colorDataFeatures.OverrideOutputFormat;
            return displayColorFeatureData;
        }

      
        /// <summary>
        /// Get Display Color Features
        /// </summary>
        /// <param name="displayUID"></param>
        /// <returns>Color Data features serialized object</returns>
        public static string GetDisplayColorFeatures(int displayUID)
        {
            // Never forces a refresh, so this returns the cached entry when one exists.
            return JsonConvert.SerializeObject(GetDisplayColorFeatures(displayUID, false));
        }

        /// <summary>
        /// Get Display Color Features
        /// </summary>
        /// <param name="displayUID"></param>
        /// <returns></returns>
        public static DisplayColorData GetDisplayColorFeatures(int displayUID, bool overwrite = false)
        {
            // Returned as is if no cached entry exists and the driver query throws before anything
            // is filled.
            var colorFeatureData = new DisplayColorData();
            bool decisionTaken = false;
            try
            {
                // The loop stops at the first entry whose DisplayID matches.
                foreach (var item in _colorData)
                {
                    if (item.DisplayID == displayUID)
                    {
                        if (overwrite)
                        {
                            // The break right after Remove keeps the enumerator from moving on
                            // over the changed list. If the driver query below then fails, the
                            // display has no cache entry until a later call succeeds.
                            _colorData.Remove(item);
                        }
                        else
                        {
                            decisionTaken = true;
                            colorFeatureData = item;
                        }
                        break;
                    }
                }
                // Reached on a cache miss or after an overwrite removal. In both cases the whole
                // entry is rebuilt from the driver.
                if (!decisionTaken)
                {
                    var driver = new EscapeCall().GetEscapeInterface(displayUID);
                    colorFeatureData.DisplayID = displayUID;
                    colorFeatureData.ColorFeatures = driver.GetDisplayColorsFeatures(displayUID);
                    // Must run before any setter edits GammaData, because the copy taken here is
                    // the baseline that ValidateBrightnessContrastGamma compares against.
                    _defaultGamma[displayUID] = JsonConvert.DeserializeObject<GCP_Gamma>(JsonConvert.SerializeObject(colorFeatureData.ColorFeatures.GammaData));
                    // Cached defaults: brightness 0, contrast 50 and gamma 100 are the neutral
                    // points that CalculateGammaRamp expects, and gamut expansion level 5 is used
                    // before any user choice.
                    colorFeatureData.Brightness.lRed = colorFeatureData.Brightness.lGreen = colorFeatureData.Brightness.lBlue = 0;
                    colorFeatureData.Contrast.lRed = colorFeatureData.Contrast.lGreen = colorFeatureData.Contrast.lBlue = 50;
                    colorFeatureData.Gamma.lRed = colorFeatureData.Gamma.lGreen = colorFeatureData.Gamma.lBlue = 100;
                    colorFeatureData.Saturation = 0.0f;
                    colorFeatureData.Hue = 0.0f;
                    // YCbCr and colour accuracy are read back from the driver here, not from the
                    // values saved in the database.
                    colorFeatureData.YCbCrValue = driver.GetYCbCr(displayUID);
                    colorFeatureData.ColorAccuracyValue = driver.GetColorAccuracyValue(displayUID);
                    colorFeatureData.ColorGamutExpansionLevel = 5;
                    // Replaces the LACE support flag that came with GetDisplayColorsFeatures by
                    // the result of IsLaceSupported, which takes no display ID.
                    colorFeatureData.ColorFeatures.DisplayLACESupported = driver.IsLaceSupported();
                    colorFeatureData.LACEValue = driver.GetLace();
                    colorFeatureData.OverrideOutputFormat = OverrideOutputFormat.GetSupportedEncoderAndBPC(displayUID);
                    // Added only after every driver call has returned.
                    _colorData.Add(colorFeatureData);
                }
            }
            catch (Exception ex)
            {
                // On failure the partly filled object is still returned and is not added to the
                // cache, so the next call queries the driver again.
                LoggingServices.Instance.WriteLine<DisplayInfo>($"{nameof(GetDisplayColorFeatures)}. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
            }
            return colorFeatureData;
        }

        /// <summary>
        /// Check whether Brightness and Contrasts values are at supported limit
        /// </summary>
        /// <param name="displayUID"></param>
        /// <returns></returns>
        public static bool ValidateBrightnessContrastGamma(string displayUID)
        {
            // Returns true only when all three channels of the driver's current ramp match the
            // stored default across all 1024 compared entries. Any mismatch or exception gives
            // false.
            bool settingReset = true;
            try
            {
                // The returned ID is passed on without a -1 check. Any exception this leads to
                // ends in the catch and gives false.
                var displayID = DisplayManager.Instance.IsDisplayIDValid(displayUID);

                //Gamma data before resetting the values
                var currentGamma = new EscapeCall().GetEscapeInterface(displayID).GetDisplayColorsFeatures(displayID).GammaData;
                // The stored default is fetched only when the display has a cache entry. Otherwise
                // this newly constructed GCP_Gamma is what gets compared.
                GCP_Gamma defaultGamma = new GCP_Gamma();
                foreach (var item in _colorData)
                {
                    DisplayColorData gCP_Gamma = item;
                    if (gCP_Gamma.DisplayID == displayID)
                    {
                        _defaultGamma.TryGetValue(displayID, out defaultGamma);
                        break;
                    }
                }
                // The loops do not stop at the first difference; one differing entry in any
                // channel is enough to clear the flag. All 1024 indices are compared, although the
                // ramp builders here write only the first 256.
                for (int i = 0; i < 1024; i++)
                {
                    if (currentGamma.Blue[i] != defaultGamma.Blue[i])
                    {
                        settingReset = false;
                    }
                }
                for (int i = 0; i < 1024; i++)
                {
                    if (currentGamma.Red[i] != defaultGamma.Red[i])
                    {
                        settingReset = false;
                    }
                }
                for (int i = 0; i < 1024; i++)
                {
                    if (currentGamma.Green[i] != defaultGamma.Green[i])
                    {
                        settingReset = false;
                    }
                }
            }
            catch (Exception)
            {
                // An invalid display, a missing default ramp or arrays shorter than 1024 all end
                // up here and report "not reset".
                settingReset = false;
            }
            return settingReset;
        }

        /// <summary>
        /// Set Display Color - Brightness And Contrast
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="strValues"></param>
        public static void SetBrightnessContrast(string displayUID ,string strValues )
        {
            try
            {
                // Malformed JSON throws here, before any cache or driver change, and is only
                // logged.
                var brightnessContrast = JsonConvert.DeserializeObject<DisplayBrightnessContrast>(strValues);
                var displayID = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                // IsDisplayIDValid returns -1 for a string it does not accept. In that case
                // nothing is changed.
                if (displayID != -1)
                {
                    // The setters work on an array copy and then write it back as the list, so the
                    // whole cache is replaced after each update.
                    var collection = _colorData.ToArray();
                    for (int i = 0; i < collection.Length; i++)
                    {
                        if (collection[i].DisplayID == displayID)
                        {
                            // Only brightness and contrast are replaced. The cached per-channel
                            // gamma (100 unless changed elsewhere) still feeds the ramp
                            // calculation.
                            collection[i].Brightness = brightnessContrast.Brightness;
                            collection[i].Contrast = brightnessContrast.Contrast;

                            // When LoadDefault is set, the default ramp is built first with 256
                            // valid entries and then recalculated from the new values. The flag is
                            // cleared only after the driver call returns, so a failure leaves it
                            // set for the next attempt.
                            if (collection[i].ColorFeatures.GammaData.LoadDefault)
                            {
                                GenerateDefaultGammaRamp(ref collection[i].ColorFeatures.GammaData);
                                collection[i].ColorFeatures.GammaData.usValidEntries = 256;
                                CalculateGammaRamp(ref collection[i].ColorFeatures.GammaData, collection[i]);
                                var driver = new EscapeCall().GetEscapeInterface(displayID);
                                driver.SetBrightnessContrast(collection[i]);
                                collection[i].ColorFeatures.GammaData.LoadDefault = false;
                            }
                            else
                            {
                                // Without LoadDefault the ramp is recalculated over the existing
                                // buffer. Only entries 0..255 are rewritten, and usValidEntries is
                                // left as it is.
                                CalculateGammaRamp(ref collection[i].ColorFeatures.GammaData, collection[i]);
                                var driver = new EscapeCall().GetEscapeInterface(displayID);
                                driver.SetBrightnessContrast(collection[i]);
                            }
                            break;
                        }
                    }
                    // When no entry matches, the list is rebuilt with the same contents.
                    _colorData = collection.ToList();
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"{nameof(SetBrightnessContrast)}. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
            }
        }


        /// <summary>
        /// set display color feature - HueSaturation
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="hue"></param>
        /// <param name="saturation"></param>
        /// <returns></returns>
        public static NativeMethods.NTStatus SetHueSaturation(string displayUID, float hue, float saturation)
        {
            // Stays Unsuccessful when the display is invalid or has no cache entry.
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Unsuccessful;
            try
            {
                int displayID = -1;
                displayID = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                if (displayID != -1)
                {
                    var collection = _colorData.ToArray();
                    for (int i = 0; i < collection.Length; i++)
                    {
                        if (collection[i].DisplayID == displayID)
                        {
                            // Negative hue is wrapped into 0..360 for the driver, e.g. -30 becomes
                            // 330. The database keeps the value as passed.
                            collection[i].Hue = hue >= 0 ? hue : hue + 360;
                            collection[i].Saturation = saturation;
                            var driver = new EscapeCall().GetEscapeInterface(displayID);
                            // The database saves below run whatever status the driver returns. If
                            // a save throws, the driver's status is still returned after logging.
                            status = driver.SetHueSaturation(collection[i]);
                            // Subtypes HueValue and Saturation are the keys
                            // InitDisplayColorFeatures reads back.
                            var hueDataInput = new DisplayColorTable { DisplayId = displayID, SubType = (int)DisplayMonitorBackendOperation.HueValue, Value = hue };
                            var saturationDataInput = new DisplayColorTable { DisplayId = displayID, SubType = (int)DisplayMonitorBackendOperation.Saturation, Value = saturation };
                            DataAccessManager.Instance.BackendDatabase.DisplayColorDataHSYSaveAsync(hueDataInput).GetAwaiter().GetResult();
                            DataAccessManager.Instance.BackendDatabase.DisplayColorDataHSYSaveAsync(saturationDataInput).GetAwaiter().GetResult();
                            break;
                        }
                    }
                    _colorData = collection.ToList();
                }

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"{nameof(SetHueSaturation)}. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
            }
            return status;
        }

        /// <summary>
        /// set display color feature - YCbCr
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static NativeMethods.NTStatus SetYCbCr(string displayUID, bool value)
        {
            NativeMethods.NTStatus status = NativeMethods.NTStatus.Unsuccessful;
            try
            {
                int displayID = -1;
                displayID = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                if (displayID != -1)
                {
                    var collection = _colorData.ToArray();
                    for (int i = 0; i < collection.Length; i++)
                    {
                        if (collection[i].DisplayID == displayID)
                        {
                            // The cached value changes before the driver call, so it stays changed
                            // even if the call fails.
                            collection[i].YCbCrValue = value;
                            var driver = new EscapeCall().GetEscapeInterface(displayID);
                            status = driver.SetYCbCr(collection[i]);
                            // The flag is saved as 1 or 0 under the YCbCrValue subtype.
                            var hueYcbcrInput = new DisplayColorTable { DisplayId = displayID, SubType = (int)DisplayMonitorBackendOperation.YCbCrValue, Value = value ? 1 : 0 };
                            DataAccessManager.Instance.BackendDatabase.DisplayColorDataHSYSaveAsync(hueYcbcrInput).GetAwaiter().GetResult();
                            break;
                        }
                    }
                    _colorData = collection.ToList();
                }

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"{nameof(SetYCbCr)}. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
            }
            return status;
        }

        /// <summary>
        /// Set display color feature - Color Accuracy
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="value"></param>
        public static void SetColorAccuracy(string displayUID, bool value)
        {
            // The driver result is discarded, and the value is not saved to the database, so
            // InitDisplayColorFeatures does not see it.
            try
            {
                var displayID = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                if (displayID != -1)
                {
                    var collection = _colorData.ToArray();
                    for (int i = 0; i < collection.Length; i++)
                    {
                        if (collection[i].DisplayID == displayID)
                        {
                            collection[i].ColorAccuracyValue = value;
                            var driver = new EscapeCall().GetEscapeInterface(displayID);
                            driver.SetColorAccuracyValue(collection[i]);

                            break;
                        }
                    }
                    _colorData = collection.ToList();
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"{nameof(SetColorAccuracy)}. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
            }
        }

        /// <summary>
        /// Set display color feature - Hue, Saturation and Color Gamut
        /// </summary>
        /// <param name="displayUID"></param>
        /// <param name="hue"></param>
        /// <param name="saturation"></param>
        /// <param name="gamutExpansionLevel"></param>
        public static void SetHueSaturationColorGamut(string displayUID, float hue, float saturation, int gamutExpansionLevel)
        {
            // Returns nothing; both driver results below are ignored.
            try
            {
                int displayID = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                if (displayID != -1)
                {
                    var collection = _colorData.ToArray();
                    for (int i = 0; i < collection.Length; i++)
                    {
                        if (collection[i].DisplayID == displayID)
                        {
                            // Same wrap as SetHueSaturation, e.g. -90 is sent as 270.
                            collection[i].Hue = hue >= 0 ? hue : hue + 360;
                            collection[i].Saturation = saturation;
                            collection[i].ColorGamutExpansionLevel = gamutExpansionLevel;
                            IEscapeInterface driver = new EscapeCall().GetEscapeInterface(displayID);
                            // The wide-gamut call is made before the plain hue and saturation
                            // call. Only the gamut level is saved here; hue and saturation are not
                            // written to the database.
                            driver.SetHueSaturationWG(collection[i]);

                            driver.SetHueSaturation(collection[i]);

                            // Stored under the ColorGamutExpansionLevel subtype that
                            // InitDisplayColorFeatures reads into ColorGamutValue.
                            var colorGamutinput = new DisplayColorTable { DisplayId = displayID, SubType = (int)DisplayMonitorBackendOperation.ColorGamutExpansionLevel, Value = gamutExpansionLevel };
                            DataAccessManager.Instance.BackendDatabase.DisplayColorDataHSYSaveAsync(colorGamutinput).GetAwaiter().GetResult();
                            break;
                        }
                    }
                    _colorData = collection.ToList();
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"{nameof(SetColorAccuracy)}. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
            }
        }


        /// <summary>
        /// Fills a ramp using the fixed defaults of gamma 100, brightness 0 and contrast 50, with
        /// each 8-bit entry shifted left by 8. With these defaults entry n becomes n &lt;&lt; 8,
        /// e.g. 255 becomes 65280.
        /// </summary>
        private static void GenerateDefaultGammaRamp(ref GCP_Gamma gammaBuffer)
        {
            try
            {
                // The inputs are fixed, so every call produces the same ramp, whatever the display
                // settings are.
                var gamma = 100.0;
                var brightness = 0.0;
                var contrast = 50.0;

                uint ragEntry;
                double colorValue;
                int loop = 0;
                var count = 0;
                var contrastProcess = 0.0;
                var colorgamma = 0;
                var defcontrast = contrast;
                var defBrightness = brightness;
                var defgamma = gamma;

                defgamma = gamma;
                if (defgamma.Equals(0))
                {
                    defgamma = 1.0;
                }

                // Gamma 100 gives exponent 1.0, so the power step below leaves values unchanged.
                colorValue = 100.0 / defgamma;

                defBrightness = brightness;

                // Same contrast mapping as CalculateGammaRamp. With the fixed contrast of 50 this
                // takes the factor-1.0 branch.
                colorgamma = (int)(defcontrast - 50);
                if (colorgamma == 0)
                {
                    contrastProcess = 1.0;
                }
                else
                {
                    if (colorgamma < 0)
                    {
                        contrastProcess = 1.0 - (Math.Abs(colorgamma) / 50.0);
                    }
                    else
                    {
                        contrastProcess = 1.0 + ((4.0 * colorgamma) / 50.0);
                    }
                }
                // Only entries 0..255 of each channel are written; any entries above that keep
                // their previous contents.
                for (loop = 0; loop < 256; loop++)
                {
                    double tempGamma;

                    // The uint cast truncates the fractional part of the contrast-scaled value
                    // before the gamma step.
                    ragEntry = (uint)((loop * contrastProcess) + defBrightness);

                    tempGamma = (double)ragEntry / 255.0;

                    // The power result is divided by the base and multiplied back into the 0..255
                    // value, so entry r becomes r * (r/255)^(e-1), which is 255 * (r/255)^e. With
                    // e = 1 and r = 200 the ratio is 1 and the entry stays 200.
                    gamma = Math.Pow(tempGamma, colorValue);

                    // Avoids a division by zero for entry 0. Since pow(0, x) is 0, the ratio there
                    // becomes 0 / 1.
                    if (tempGamma.Equals(0))
                    {
                        tempGamma = 1.0;
                    }

                    tempGamma = gamma / tempGamma;

                    ragEntry = (uint)(ragEntry * tempGamma);

                    if (ragEntry < 0)
                    {
                        ragEntry = 0;
                    }
                    else if (ragEntry > 255)
                    {
                        ragEntry = 0xff;
                    }

                    // The same value is written to all three channels, e.g. entry 200 becomes
                    // 51200 in Red, Green and Blue.
                    for (count = 0; count < 3; count++)
                    {
                        if (count == 0)
                        {
                            gammaBuffer.Red[loop] = ragEntry;
                            gammaBuffer.Red[loop] = gammaBuffer.Red[loop] << 8;

                        }
                        else if (count == 1)
                        {
                            gammaBuffer.Green[loop] = ragEntry;
                            gammaBuffer.Green[loop] = gammaBuffer.Green[loop] << 8;

                        }
                        else
                        {
                            gammaBuffer.Blue[loop] = ragEntry;
                            gammaBuffer.Blue[loop] = gammaBuffer.Blue[loop] << 8;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"{nameof(GenerateDefaultGammaRamp)}. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
            }

        }

        /// <summary>
        /// Builds a 256-entry ramp per channel from that channel's gamma, brightness and contrast.
        /// Gamma 100 gives exponent 1, contrast 50 gives factor 1, and brightness 0 adds nothing,
        /// so the defaults give entry n = n * 256, e.g. 128 becomes 32768.
        /// </summary>
        private static void CalculateGammaRamp(ref GCP_Gamma gammaBuffer, DisplayColorData desktopGamma)
        {
            try
            {
                double gamma;
                double brightness;
                double contrast;
                double colorValue;
                long ramp;
                int loop;
                double contrastProcess;

                // Walks the enum from Red to Blue by incrementing. Any value in that range other
                // than the three named colours takes the default branch, and its results are not
                // stored.
                for (var color = Colors.Red; color <= Colors.Blue; color++)
                {
                    switch (color)
                    {
                        case Colors.Red:
                            gamma = desktopGamma.Gamma.lRed;
                            brightness = desktopGamma.Brightness.lRed;
                            contrast = desktopGamma.Contrast.lRed;
                            break;
                        case Colors.Green:
                            gamma = desktopGamma.Gamma.lGreen;
                            brightness = desktopGamma.Brightness.lGreen;
                            contrast = desktopGamma.Contrast.lGreen;
                            break;
                        case Colors.Blue:
                            gamma = desktopGamma.Gamma.lBlue;
                            brightness = desktopGamma.Brightness.lBlue;
                            contrast = desktopGamma.Contrast.lBlue;
                            break;
                        default:
                            gamma = 1;
                            brightness = 0;
                            contrast = 0;
                            break;
                    }
                    // A gamma of zero would divide by zero in 100 / gamma. It is treated as 1,
                    // which gives an exponent of 100.
                    if (gamma.Equals(0))
                    {
                        gamma = 1.0;
                    }

                    // Gamma above 100 gives an exponent below 1, which lifts mid-tones. Gamma 200
                    // gives 0.5.
                    colorValue = 100.0 / gamma;

                    // Contrast is centred on 50. Above it the slope rises by 4/50 per step, so
                    // contrast 75 gives 1 + 4*25/50 = 3.0. Below it the slope falls by 1/50 per
                    // step, so contrast 25 gives 0.5.
                    var colorgamma = (int)(contrast - 50);
                    if (colorgamma == 0)
                    {
                        contrastProcess = 1.0;
                    }
                    else
                    {
                        if (colorgamma > 0)
                        {
                            contrastProcess = 1.0 + (4.0 * colorgamma / 50.0);
                        }
                        else
                        {
                            contrastProcess = 1.0 - (Math.Abs(colorgamma) / 50.0);
                        }
                    }
                    for (loop = 0; loop < 256; loop++)
                    {
                        // Contrast scales the 0..255 input and brightness is added on the same
                        // scale, both before the power curve. Contrast 50 with brightness 10 turns
                        // entry 100 into 110.
                        var tempclrpercent = loop * contrastProcess + brightness;

                        // Worked example: gamma 200, contrast 50, brightness 0 and loop 64 give
                        // 255 * sqrt(64/255) ≈ 127.75, then * 256 + 0.5 ≈ 32704.4, so 32704 is
                        // stored.
                        tempclrpercent = 255.0 * Math.Pow((tempclrpercent) / 255.0, colorValue);

                        // Scales the 0..255 result to the 16-bit ramp range. Adding 0.5 rounds
                        // instead of truncating when cast to long.
                        tempclrpercent *= 256;

                        tempclrpercent += 0.5;

                        // Values are clamped to 0..65535 before the ushort cast, so a large
                        // contrast or brightness cannot wrap around, e.g. 255 * 3 = 765 is clamped
                        // to 65535.
                        if (tempclrpercent > MAX_GAMMA_RAMP_VALUE)
                        {
                            tempclrpercent = MAX_GAMMA_RAMP_VALUE;
                        }

                        if (tempclrpercent < 0)
                        {
                            tempclrpercent = 0;
                        }
                        // After the clamps the value fits 0..65535, so the ushort casts below keep
                        // it exactly.
                        ramp = (long)tempclrpercent;
                        switch (color)
                        {
                            case Colors.Red:
                                gammaBuffer.Red[loop] = (ushort)ramp;
                                break;
                            case Colors.Green:
                                gammaBuffer.Green[loop] = (ushort)ramp;
                                break;
                            case Colors.Blue:
                                gammaBuffer.Blue[loop] = (ushort)ramp;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"{nameof(CalculateGammaRamp)}. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
            }

        }


        /// <summary>
        /// Uses the escape interface without a display ID and returns false when the driver call
        /// throws.
        /// </summary>
        private static bool GetLaceValue()
        {
            try
            {
                var driver = new EscapeCall().GetEscapeInterface();
                return driver.GetLace();
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"{nameof(GetLaceValue)}. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// False means either YCbCr is off or the value could not be read: an invalid display and a
        /// driver exception both return false after the exception is logged.
        /// </summary>
        private static bool GetYCbCr(string displayUID)
        {
            try
            {
                int displayID = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                if (displayID != -1)
                {
                    var driver = new EscapeCall().GetEscapeInterface(displayID);
                    return driver.GetYCbCr(displayID);
                }
                return false;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"{nameof(GetYCbCr)}. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Same pattern as GetYCbCr: an invalid display ID or a logged exception both give false,
        /// the same result as a disabled setting.
        /// </summary>
        private static bool GetColorAccuracy(string displayUID)
        {
            try
            {
                int displayID = DisplayManager.Instance.IsDisplayIDValid(displayUID);
                if (displayID != -1)
                {
                    var driver = new EscapeCall().GetEscapeInterface(displayID);
                    return driver.GetColorAccuracyValue(displayID);
                }
                return false;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayInfo>($"{nameof(GetColorAccuracy)}. Exception:{ex.Message + ex.InnerException}", LogLevel.Error);
                return false;
            }
        }

    }
}

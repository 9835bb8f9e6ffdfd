/*
 * Serves display colour settings as JSON strings: a GUID selects a get or set operation, and each
 * operation walks a list of per-display entries. Brightness, contrast, saturation and hue move
 * between the registry, through RegistryService, and the payload model. Registry and payload
 * values use different scales, so every ranged value goes through
 * DataTypeConversion.ConvertRanges, and the set path passes the get path's range arguments in
 * swapped order. Reads use the registry without a user SID, while writes are repeated for each
 * logged-on user's SID. Failures are logged and turned into SvcUtil code strings, except empty
 * input, which returns null.
 */
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Display.Svc.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Svc
{
    public class DisplaySvcInterface
    {
        /// <summary>
        /// Dispatches on the constants in DisplaySvcGuids; any other GUID, including null, returns
        /// the SvcUtil 101 code string. The catch logs the GUID and returns the -2 code string.
        /// </summary>
        public async Task<string> GetDisplayData(string strGUID, string inputData)
        {
            try
            {
                switch (strGUID)
                {
                    case DisplaySvcGuids.GUID_GET_DISPLAY_COLOR:
                        return (await GetDisplayColorData(inputData));
                    default:
                        return await Task.FromResult(SvcUtil.GetCode(101));
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplaySvcInterface>($"GetDisplayData. GUID: {strGUID} Exception:{ex.Message}{ex.InnerException?.ToString()}", LogLevel.Error);
                return await Task.FromResult(SvcUtil.GetCode(-2));
            }
        }

        public async Task<string> SetDisplayData(string strGUID, string inputData)
        {
            try
            {
                switch (strGUID)
                {
                    case DisplaySvcGuids.GUID_SET_DISPLAY_COLOR:
                        return (await SetDisplayColorData(inputData));
                    default:
                        return await Task.FromResult(SvcUtil.GetCode(101));
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplaySvcInterface>($"SetDisplayData. GUID: {strGUID} Exception:{ex.Message}{ex.InnerException?.ToString()}", LogLevel.Error);
                return await Task.FromResult(SvcUtil.GetCode(-2));
            }
        }

        /// <summary>
        /// Reads the colour toggle flag straight from the registry. If that read throws, the error
        /// is logged and false is returned, so a caller cannot tell a failed read from a stored
        /// false.
        /// </summary>
        public async Task<bool> GetColorToggleFlag()
        {
            bool bResult = false;
            try
            {
                bResult = RegistryService.GetColorToggleFlag();

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplaySvcInterface>($"{nameof(GetColorToggleFlag)}. Exception:{ex.Message}{ex.InnerException?.ToString()}", LogLevel.Error);
            }
            return bResult;
        }

        /// <summary>
        /// Expects a JSON array of entries carrying DisplayId. Null or empty input returns null
        /// rather than a code string. Malformed JSON, or the literal "null", which leaves result
        /// null and makes Select throw, is caught below and returns the -2 code string.
        /// </summary>
        private async Task<string> GetDisplayColorData(string strInputData)
        {
            if (String.IsNullOrEmpty(strInputData))
            {
                LoggingServices.Instance.WriteLine<DisplaySvcInterface>($"{nameof(GetDisplayColorData)}. InputPayload is null", LogLevel.Error);
                return null;
            }

            try
            {
                List<DisplayGetColorInputData> result =
                    JsonConvert.DeserializeObject<List<DisplayGetColorInputData>>(strInputData);

                List<DisplayColorRegistryValues> res = new List<DisplayColorRegistryValues>();

                // Pairs each input entry with a new DisplayColorRegistryValues, so every display
                // gets its own result object. Output order follows input order, minus any skipped
                // displays.
                foreach (var (inputData, resultEntry) in result.Select(inputData => (inputData, new DisplayColorRegistryValues())))
                {
                    resultEntry.Display_ID = inputData.DisplayId;
                    //retrieve values from registries
                    //brightness
                    RegistryService.GetDisplayKey(inputData.DisplayId, DisplayRegistryKey.BrightnessMode, out double brightnessMode);
                    // Convert.ToInt32 rounds a double to the nearest integer, with ties going to
                    // the even one, so a stored 2.5 becomes 2 and 3.5 becomes 4.
                    resultEntry.BrightnessMode = Convert.ToInt32(brightnessMode);

                    var bSimple = RegistryService.GetDisplayKey(inputData.DisplayId, DisplayRegistryKey.BrightnessSimple, out double brightnessSimple);
                    // Passes -0.25..0.25 around 0 as the registry range and -60..100 around 0 as
                    // the payload range. SetDisplayColorData uses the same arguments swapped, so
                    // changing a range here needs the matching change there.
                    resultEntry.BrightnessSimple = DataTypeConversion.ConvertRanges(brightnessSimple, -0.25, 0.25, 0, -60, 100, 0);
                    // Only the simple brightness read decides NoBrightnessRecord; the results of
                    // the per-channel reads below are not checked.
                    if (bSimple == false)
                    {
                        resultEntry.NoBrightnessRecord = true;
                    }

                    var bRed = RegistryService.GetDisplayKey(inputData.DisplayId, DisplayRegistryKey.BrightnessRed, out double brightnessRed);
                    resultEntry.BrightnessRed = DataTypeConversion.ConvertRanges(brightnessRed, -0.25, 0.25, 0, -60, 100, 0);

                    var bGreen = RegistryService.GetDisplayKey(inputData.DisplayId, DisplayRegistryKey.BrightnessGreen, out double brightnessGreen);
                    resultEntry.BrightnessGreen = DataTypeConversion.ConvertRanges(brightnessGreen, -0.25, 0.25, 0, -60, 100, 0);

                    var bBlue = RegistryService.GetDisplayKey(inputData.DisplayId, DisplayRegistryKey.BrightnessBlue, out double brightnessBlue);
                    resultEntry.BrightnessBlue = DataTypeConversion.ConvertRanges(brightnessBlue, -0.25, 0.25, 0, -60, 100, 0);

                    //contrast

                    RegistryService.GetDisplayKey(inputData.DisplayId, DisplayRegistryKey.ContrastMode, out double contrastMode);
                    resultEntry.ContrastMode = Convert.ToInt32(contrastMode);

                    var cSimple = RegistryService.GetDisplayKey(inputData.DisplayId, DisplayRegistryKey.ContrastSimple, out double contrastSimple);
                    // Contrast uses 0.75..1.25 around 1 on the registry side and 40..100 around 50
                    // on the payload side.
                    resultEntry.ContrastSimple = DataTypeConversion.ConvertRanges(contrastSimple, 0.75, 1.25, 1, 40, 100, 50);
                    if (cSimple == false)
                    {
                        resultEntry.NoContrastRecord = true;
                    }

                    var cRed = RegistryService.GetDisplayKey(inputData.DisplayId, DisplayRegistryKey.ContrastRed, out double contrastRed);
                    resultEntry.ContrastRed = DataTypeConversion.ConvertRanges(contrastRed, 0.75, 1.25, 1, 40, 100, 50);

                    var cGreen = RegistryService.GetDisplayKey(inputData.DisplayId, DisplayRegistryKey.ContrastGreen, out double contrastGreen);
                    resultEntry.ContrastGreen = DataTypeConversion.ConvertRanges(contrastGreen, 0.75, 1.25, 1, 40, 100, 50);

                    var cBlue = RegistryService.GetDisplayKey(inputData.DisplayId, DisplayRegistryKey.ContrastBlue, out double contrastBlue);
                    resultEntry.ContrastBlue = DataTypeConversion.ConvertRanges(contrastBlue, 0.75, 1.25, 1, 40, 100, 50);

                    //saturation, hue
                    var sat = RegistryService.GetDisplayKey(inputData.DisplayId, DisplayRegistryKey.Saturation, out double sat_val);
                    // Saturation shares the contrast registry range but maps onto -100..100 around
                    // 0.
                    resultEntry.Saturation = DataTypeConversion.ConvertRanges(sat_val, 0.75, 1.25, 1, -100, 100, 0);
                    if (sat == false)
                    {
                        resultEntry.NoSaturationRecord = true;
                    }

                    var hue = RegistryService.GetDisplayKey(inputData.DisplayId, DisplayRegistryKey.Hue, out double hue_val);
                    // Hue passes the same -180..180 range around 0 for both sides, here and in the
                    // set path.
                    resultEntry.Hue = DataTypeConversion.ConvertRanges(hue_val, -180, 180, 0, -180, 180, 0);
                    if (hue == false)
                    {
                        resultEntry.NoHueRecord = true;
                    }

                    // A display is left out of the reply only when all four of the simple
                    // brightness, simple contrast, saturation and hue reads failed. If any one of
                    // them succeeded, the entry is returned with whatever the other reads
                    // produced.
                    if (resultEntry.NoBrightnessRecord &&
                        resultEntry.NoContrastRecord &&
                        resultEntry.NoSaturationRecord &&
                        resultEntry.NoHueRecord)
                    {
                        LoggingServices.Instance.WriteLine<DisplaySvcInterface>($"{nameof(GetDisplayColorData)}. No record found for displayId " + resultEntry.Display_ID, LogLevel.Debug);
                        continue;
                    }

                    res.Add(resultEntry);
                }

                // Serialises the collected entries. If every display was skipped, or the input
                // list was empty, the reply is an empty JSON array "[]".
                return (await Task.FromResult(JsonConvert.SerializeObject(res)));
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplaySvcInterface>($"{nameof(GetDisplayColorData)}. Exception:{ex.Message}{ex.InnerException?.ToString()}", LogLevel.Error);
                return await Task.FromResult(SvcUtil.GetCode(-2));

            }
        }

        /// <summary>
        /// Expects a JSON array of DisplayColorRegistryValues, the same shape GetDisplayColorData
        /// returns, and writes each entry once for every logged-on user. Null or empty input
        /// returns null.
        /// </summary>
        private async Task<string> SetDisplayColorData(string strInputData)
        {
            if (String.IsNullOrEmpty(strInputData))
            {
                LoggingServices.Instance.WriteLine<DisplaySvcInterface>($"{nameof(GetDisplayColorData)}. InputPayload is null", LogLevel.Error);
                return null;
            }
            try
            {

                var result = JsonConvert.DeserializeObject<List<DisplayColorRegistryValues>>(strInputData);

                var displayResult = new DisplaySaveResult();
                // Writes are made per SID, so every logged-on user receives the same settings.
                // With no logged-on users nothing is written, and Success is never set here.
                var users = WindowsIdentityManager.GetLoggedOnUsers();

                foreach (var identity in users)
                {
                    var sid = identity.User.Value;

                    // Each entry writes 12 keys per user: the two modes unchanged plus ten
                    // converted values. For example, 2 users and 3 displays give 72 SetDisplayKey
                    // calls. The return values of SetDisplayKey are not checked, and an exception
                    // part-way leaves earlier writes in place before the -2 code is returned.
                    foreach (var inputData in result)
                    {
                        //update values to registries
                        //brightness
                        RegistryService.SetDisplayKey(inputData.Display_ID, DisplayRegistryKey.BrightnessMode, inputData.BrightnessMode, sid);
                        // Reverses the get mapping: payload -60..100 around 0 goes back to the
                        // registry's -0.25..0.25 around 0.
                        double converted_bSimple = DataTypeConversion.ConvertRanges(inputData.BrightnessSimple, -60, 100, 0, -0.25, 0.25, 0);
                        RegistryService.SetDisplayKey(inputData.Display_ID, DisplayRegistryKey.BrightnessSimple, converted_bSimple, sid);
                        double converted_bRed = DataTypeConversion.ConvertRanges(inputData.BrightnessRed, -60, 100, 0, -0.25, 0.25, 0);
                        RegistryService.SetDisplayKey(inputData.Display_ID, DisplayRegistryKey.BrightnessRed, converted_bRed, sid);
                        double converted_bGreen = DataTypeConversion.ConvertRanges(inputData.BrightnessGreen, -60, 100, 0, -0.25, 0.25, 0);
                        RegistryService.SetDisplayKey(inputData.Display_ID, DisplayRegistryKey.BrightnessGreen, converted_bGreen, sid);
                        double converted_bBlue = DataTypeConversion.ConvertRanges(inputData.BrightnessBlue, -60, 100, 0, -0.25, 0.25, 0);
                        RegistryService.SetDisplayKey(inputData.Display_ID, DisplayRegistryKey.BrightnessBlue, converted_bBlue, sid);

                        //contrast
                        RegistryService.SetDisplayKey(inputData.Display_ID, DisplayRegistryKey.ContrastMode, inputData.ContrastMode, sid);
                        double converted_cSimple = DataTypeConversion.ConvertRanges(inputData.ContrastSimple, 40, 100, 50, 0.75, 1.25, 1);
                        RegistryService.SetDisplayKey(inputData.Display_ID, DisplayRegistryKey.ContrastSimple, converted_cSimple, sid);
                        double converted_cRed = DataTypeConversion.ConvertRanges(inputData.ContrastRed, 40, 100, 50, 0.75, 1.25, 1);
                        RegistryService.SetDisplayKey(inputData.Display_ID, DisplayRegistryKey.ContrastRed, converted_cRed, sid);
                        double converted_cGreen = DataTypeConversion.ConvertRanges(inputData.ContrastGreen, 40, 100, 50, 0.75, 1.25, 1);
                        RegistryService.SetDisplayKey(inputData.Display_ID, DisplayRegistryKey.ContrastGreen, converted_cGreen, sid);
                        double converted_cBlue = DataTypeConversion.ConvertRanges(inputData.ContrastBlue, 40, 100, 50, 0.75, 1.25, 1);
                        RegistryService.SetDisplayKey(inputData.Display_ID, DisplayRegistryKey.ContrastBlue, converted_cBlue, sid);

                        //hue
                        double converted_hue = DataTypeConversion.ConvertRanges(inputData.Hue, -180, 180, 0, -180, 180, 0);
                        RegistryService.SetDisplayKey(inputData.Display_ID, DisplayRegistryKey.Hue, converted_hue, sid);

                        //saturation
                        double converted_saturation = DataTypeConversion.ConvertRanges(inputData.Saturation, -100, 100, 0, 0.75, 1.25, 1);
                        RegistryService.SetDisplayKey(inputData.Display_ID, DisplayRegistryKey.Saturation, converted_saturation, sid);

                        // Success is set once any entry has been written; it does not record which
                        // displays or users were updated.
                        displayResult.Success = true;
                    }
                }

                return (await Task.FromResult(JsonConvert.SerializeObject(displayResult)));

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplaySvcInterface>($"{nameof(GetDisplayColorData)}. Exception:{ex.Message}{ex.InnerException?.ToString()}", LogLevel.Error);
                return await Task.FromResult(SvcUtil.GetCode(-2));
            }
        }
    }
}

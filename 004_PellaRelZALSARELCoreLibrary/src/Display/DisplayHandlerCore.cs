/*
 * Turns the display manager's cached adapter list into JSON for callers. GetDisplayinfo refreshes
 * enumeration, then copies each adapter's identity, current mode, connector features, sharpness
 * and, for active displays, a sorted mode list into one payload collection before serializing it.
 * GetDisplayInformation parses a JSON request, re-enumerates only when the request asks for it,
 * and gathers EDID general information for one display or for every listed display. Both methods
 * read DisplayManager.Instance.DisplayAdaptersList and log exceptions instead of throwing them,
 * but they differ in what they return when nothing is gathered.
 */
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.Display
{
    public class DisplayHandlerCore
    {
        /// <summary>
        /// Returns null when enumeration leaves no adapters or when any exception is thrown, so
        /// callers must handle null rather than an empty collection. The overwrite flag is passed
        /// straight to EnumDisplayDevices.
        /// </summary>
        public async Task<string> GetDisplayinfo(bool overwrite)
        {
            try
            {
                DisplayManager.Instance.EnumDisplayDevices(overwrite);

                var displayAdapters = DisplayManager.Instance.DisplayAdaptersList;
                // The null-conditional makes a null list compare as false, so a null list and an
                // empty list both fall through to the null return.
                if (displayAdapters?.Count > 0)
                {
                    var displyEventPayloadCollection = new DisplayPayloadCollection();
                    // DisplayAvailable is set to true for every result this method serializes,
                    // because the no-adapter case returns null instead of a collection.
                    displyEventPayloadCollection.Log = false;
                    displyEventPayloadCollection.DisplayAvailable = true;

                    displyEventPayloadCollection.DisplayPayloads = new System.Collections.Generic.List<DisplayPayload>();

                    foreach (var displayAdapter in displayAdapters)
                    {
                        var displayInfo = displayAdapter;

                        //construct display payload
                        var displyEventPayload = new DisplayPayload()
                        {
                            DeviceId = displayInfo.displayUID,
                            DeviceGUID = displayInfo.deviceIndex,
                            MonitorName = displayInfo.monitorName,
                            Primary = displayInfo.Primary,
                            HWDeviceID = displayInfo.HWDeviceID,
                            HWRevisionID = displayInfo.HWRevisionID,
                            HWVendorID = displayInfo.HWVendorID,
                            OSDeviceName = displayInfo.OSDeviceName,
                            XPosition = displayInfo.xPos,
                            YPosition = displayInfo.yPos,
                            Active = displayInfo.Active,
                            Wireless = displayInfo.Miracast,
                            Removable = displayInfo.Removable,
                            Core = displayInfo.GenCore,
                            MonitorType = displayInfo.monitorType.ToString(),
                            OpMode = displayInfo.OpMode.ToString(),
                            IntelAdapter = displayInfo.intelAdapter,
                            ColorFeatures = displayInfo.displayColor,
                            CollageMode = displayInfo.collageMode,
                            DisableRotation = displayInfo.disableRotation,
                            AdapterID = displayInfo.adapterID,
                            DisplayType = displayInfo.monitorType,
                            InternalPortrait = displayInfo.InternalPortrait,

                        };

                        // Unlike the mode-table entries built below, this snapshot copies
                        // PortraitMode and leaves IsCustom and IsRecommended at their defaults.
                        DisplayModePayload displayMode = new DisplayModePayload()
                        {
                            Height = displayInfo.CurrentMode.Height,
                            Width = displayInfo.CurrentMode.Width,
                            DeviceName = displayInfo.CurrentMode.DeviceName,
                            RefreshRate = displayInfo.CurrentMode.RefreshRate,
                            Orientation = displayInfo.CurrentMode.Orientation,
                            Scaling = displayInfo.CurrentMode.Scaling,
                            PortraitMode = displayInfo.CurrentMode.PortraitMode,
                            SupportedScaling = displayInfo.CurrentMode.SupportedScaling,
                            Interlaced = displayInfo.CurrentMode.Interlaced,
                        };

                        // The label is the refresh rate's text with "i" for interlaced or "p" for
                        // progressive, so a rate that prints as 60 becomes "60i" or "60p". The
                        // same rule is applied to table modes, which keeps labels comparable
                        // across both.
                        if (displayMode.Interlaced)
                        {
                            displayMode.RefreshRateLabel = displayMode.RefreshRate.ToString() + "i";
                        }
                        else
                        {
                            displayMode.RefreshRateLabel = displayMode.RefreshRate.ToString() + "p";
                        }

                        displyEventPayload.CurrentDisplayMode = displayMode;

                        AdaptiveSyncPayload adaptiveSyncPayload = new AdaptiveSyncPayload();
                        // Adaptive sync values are handed through as they are, with no
                        // interpretation here.
                        adaptiveSyncPayload.Values = displayInfo.monitorFeatures.adaptiveSync;
                        displyEventPayload.AdaptiveSync = adaptiveSyncPayload;

                        DisplayProcessingPayload displayProcessingPayload = new DisplayProcessingPayload();
                        // HasFlag tests bits, so Enabled is true whenever the Enable bit is set,
                        // even if other bits are set alongside it.
                        displayProcessingPayload.Enabled = displayInfo.monitorFeatures.displayProcessing.CurrentITContent.HasFlag(ITContent.Enable);
                        displayProcessingPayload.Supported = displayInfo.monitorFeatures.displayProcessing.Supported;
                        displyEventPayload.DisplayProcessing = displayProcessingPayload;

                        QuantizationRangePayload quantizationRangePayload = new QuantizationRangePayload();
                        // Supported and the current value are copied separately, so a client still
                        // receives CurrentQRange when Supported is false.
                        quantizationRangePayload.Supported = displayInfo.monitorFeatures.quantizationRange.Supported;
                        quantizationRangePayload.CurrentQRange = displayInfo.monitorFeatures.quantizationRange.CurrentQRange;
                        displyEventPayload.QuantizationRange = quantizationRangePayload;

                        AspectRatioPayload aspectRatioPayload = new AspectRatioPayload();
                        aspectRatioPayload.Supported = displayInfo.monitorFeatures.aspectRatio.Supported;
                        aspectRatioPayload.CurrentRatio = displayInfo.monitorFeatures.aspectRatio.CurrentRatio;
                        // SupportedRatios is a flag set, so several ratios can be reported at once
                        // next to the single CurrentRatio.
                        aspectRatioPayload.SupportedRatios = displayInfo.monitorFeatures.aspectRatio.SupportedRatios;
                        displyEventPayload.AspectRatio = aspectRatioPayload;

                        displyEventPayload.Sharpness = displayInfo.Sharpness;

                        // Only active displays get a Modes list; for inactive displays Modes keeps
                        // whatever default the DisplayPayload type gives it.
                        if (displayInfo.Active == true)
                        {
                            System.Collections.Generic.List<DisplayModePayload> displayModePayloadList = new System.Collections.Generic.List<DisplayModePayload>();
                            // Comparing with true treats a null mode table the same as an empty
                            // one, so an active display without modes gets an empty list, not
                            // null.
                            if (displayInfo.ModeTable?.Any() == true)
                            {
                                foreach (var mode in displayInfo.ModeTable)
                                {
                                    var displayModePayload = new DisplayModePayload()
                                    {
                                        DeviceName = mode.DeviceName,
                                        Height = mode.Height,
                                        Width = mode.Width,
                                        RefreshRate = mode.RefreshRate,
                                        Orientation = mode.Orientation,
                                        Scaling = mode.Scaling,
                                        IsCustom = mode.IsCustom,
                                        SupportedScaling = mode.SupportedScaling,
                                        Interlaced = mode.Interlaced
                                    };
                                    if (displayModePayload.Interlaced)
                                    {
                                        displayModePayload.RefreshRateLabel = displayModePayload.RefreshRate.ToString() + "i";
                                    }
                                    else
                                    {
                                        displayModePayload.RefreshRateLabel = displayModePayload.RefreshRate.ToString() + "p";
                                    }
                                    // Recommended is matched on width and height only, so every
                                    // refresh rate and scan type at the optimal resolution is
                                    // flagged: an optimal 1920x1080 marks both a 60p and a 30p
                                    // entry at 1920x1080.
                                    if (displayModePayload.Height == displayInfo.OptimalMode.Height && displayModePayload.Width == displayInfo.OptimalMode.Width)
                                    {
                                        displayModePayload.IsRecommended = true;
                                    }
                                    displayModePayloadList.Add(displayModePayload);
                                }
                            }
                            // Modes are ordered widest first, then tallest, then by label compared
                            // as text rather than as a number, so "120p" sorts before "60p"
                            // because "1" precedes "6".
                            displyEventPayload.Modes = displayModePayloadList
                                                       .OrderByDescending(order => order.Width)
                                                       .ThenByDescending(order => order.Height)
                                                       .ThenBy(order => order.RefreshRateLabel)
                                                       .ToList();
                        }

                        displyEventPayloadCollection.DisplayPayloads.Add(displyEventPayload);
                    }

                    // Task.FromResult wraps a string that is already computed, so the work in this
                    // method runs synchronously despite the async signature.
                    string rVal = await Task.FromResult(JsonConvert.SerializeObject(displyEventPayloadCollection));
                    return rVal;
                }
            }
            catch (Exception exp)
            {
                // An exception on any adapter discards the whole collection built so far and the
                // method returns null.
                LoggingServices.Instance.WriteLine<DisplayHandlerCore>("GetDisplayinfo. Exception:" + exp.Message + exp.InnerException, LogLevel.Error);
            }
            return null;
        }

        /// <summary>
        /// Unlike GetDisplayinfo, this method returns serialized JSON on every path; on failure or
        /// with no adapters, GeneralInformation is an empty list.
        /// </summary>
        public async Task<string> GetDisplayInformation(string strRequestpayload)
        {
            DisplayEDIDPayloadCollection displayInfo = new DisplayEDIDPayloadCollection();
            System.Collections.Generic.List<GeneralInformation> displayDesc = new System.Collections.Generic.List<GeneralInformation>();

            try
            {
                DisplayEDIDRequestPayload requestPayload = new DisplayEDIDRequestPayload();
                // Step: 1 Convert the JSON data to POCO object
                {
                    // The thrown exception is caught by the handler below, so a null request
                    // yields the empty result rather than an error for the caller.
                    if (strRequestpayload == null)
                    {
                        LoggingServices.Instance.WriteLine<Task<DisplayHandlerCore>>("GetDisplayInformation. Null", LogLevel.Error);
                        throw new ArgumentNullException("requestPayload");
                    }

                    requestPayload = JsonConvert.DeserializeObject<DisplayEDIDRequestPayload>(strRequestpayload);
                    // Deserializing the JSON text "null" gives a null object, which is rejected
                    // the same way as a null string.
                    if (requestPayload == null)
                    {
                        LoggingServices.Instance.WriteLine<Task<DisplayHandlerCore>>("GetDisplayInformation. Deserialization failed.", LogLevel.Error);
                        throw new ArgumentNullException("requestPayload");
                    }

                    // Without ForceEnumeration, the list left by an earlier enumeration is used as
                    // it stands.
                    if (requestPayload.ForceEnumeration == true)
                    {
                        DisplayManager.Instance.EnumDisplayDevices(requestPayload.ForceEnumeration);
                    }
                }

                // Step 2: Enumerate EDID information
                if (DisplayManager.Instance.DisplayAdaptersList != null && DisplayManager.Instance.DisplayAdaptersList.Count != 0)
                {
                    // A DisplayId of zero or less means every listed display, each queried with
                    // its own displayUID and adapterID. A positive DisplayId and the request's
                    // AdapterId are passed through without checking them against the list.
                    if (requestPayload.DisplayId <= 0)
                    {
                        // Enumerate for all display
                        foreach (Model.DisplayAdapter displayHeader in DisplayManager.Instance.DisplayAdaptersList)
                        {
                            var rVal = EDID.DisplayEDID.GetDisplayInformation(displayHeader.displayUID, displayHeader.adapterID, true);
                            displayDesc.Add(JsonConvert.DeserializeObject<GeneralInformation>(rVal));
                        }
                    }
                    else
                    {
                        // Enumerate for specific display
                        var rVal = EDID.DisplayEDID.GetDisplayInformation(requestPayload.DisplayId, requestPayload.AdapterId, true);
                        displayDesc.Add(JsonConvert.DeserializeObject<GeneralInformation>(rVal));
                    }
                }
            }
            catch (Exception exp)
            {
                LoggingServices.Instance.WriteLine<DisplayHandlerCore>("GetDisplayInformation. Exception:" + exp.Message + exp.InnerException, LogLevel.Error);
            }

            // This assignment sits after the catch, so entries added before an exception part way
            // through the loop are still returned.
            displayInfo.GeneralInformation = displayDesc;
            string result = await Task.FromResult(JsonConvert.SerializeObject(displayInfo));

            return result;
        }
    }
}

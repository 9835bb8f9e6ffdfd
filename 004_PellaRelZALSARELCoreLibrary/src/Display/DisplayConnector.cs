using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display
{
    /// <summary>
    /// Used to connect with HDMI and retrive HDMI capability info
    /// </summary>
    public static class DisplayConnector
    {
        /// <summary>
        /// Returns the connector features of the display
        /// </summary>
        /// <param name="displayID">The Display UID</param>
        /// <param name="displayType">The displayType</param>
        /// <returns>ConnectorFeatures</returns>
        public static ConnectorFeatures InitConnectorFeatures(int displayID, DCVideoOutputTechnology displayType)
        {
            // Built before the try, so the caller always gets an object back; whatever was filled
            // before an exception stays in it and the rest keeps its defaults.
            ConnectorFeatures connectorFeatures = new ConnectorFeatures();

            try
            {
                //Get information related to adaptive sync
                GetAdaptiveSyncInfo(displayID, ref connectorFeatures.adaptiveSync);

                // For HDMI check whether port is physically connected
                bool isPortConnected = false;
                // Only this escape interface is used for the HDMI presence check;
                // GetAdaptiveSyncInfo and GetHDMIInfo each obtain their own.
                IEscapeInterface escPtr = new EscapeCall().GetEscapeInterface(displayID); // To use escape calls later
                // The checked cast throws OverflowException for a negative displayID; the catch
                // below logs it and the partly filled features are still returned.
                string escData = escPtr.GetDisplayHDMIInfo(checked((uint)displayID));
                // If the driver returns a JSON null, escJObj is null and the next line throws;
                // that is caught below, so the HDMI features are left at their defaults.
                HDMIData escJObj = JsonConvert.DeserializeObject<HDMIData>(escData);

                // Both the success flag and HDMI_PRESENT are required; a successful reply with any
                // other constant is treated as not connected.
                if (escJObj.Success && escJObj.HDMIConstants == HDMIConstants.HDMI_PRESENT)
                {
                    isPortConnected = true;
                }

                // Adaptive sync is read for every display, but the HDMI options (IT content,
                // colour range, aspect ratio) are only queried when the port is present.
                if (isPortConnected)
                {
                    //Get supported HDMI features
                    NativeMethods.NTStatus status = GetHDMIInfo(displayID, ref connectorFeatures);

                    // Aspect ratio is checked again only when the driver call succeeded and
                    // reported it as supported; otherwise the driver's values are left untouched.
                    if (status == NativeMethods.NTStatus.Success && connectorFeatures.aspectRatio.Supported == true)
                    {
                        // Check whether the conflicting reporting
                        // If there is a conflice value report by Driver, the disable the aspect ratio option for now
                        bool valid = connectorFeatures.aspectRatio.SupportedRatios.HasFlag(AspectRatioFlags.FourByThree) ||
                                connectorFeatures.aspectRatio.SupportedRatios.HasFlag(AspectRatioFlags.SixteenByNine) ||
                                connectorFeatures.aspectRatio.SupportedRatios.HasFlag(AspectRatioFlags.TwentyOneByNine);
                        // Supported stays true only if at least one of 4:3, 16:9 or 21:9 is in
                        // SupportedRatios; with none of them set, the option is turned off.
                        connectorFeatures.aspectRatio.Supported = valid;

                        if (!valid)
                        {
                            LoggingServices.Instance.WriteLine<Manager.DisplayInfo>("InitConnectorFeatures: Conflicting Aspect Ratio Value.  Disable the option for now.", LogLevel.Error);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                LoggingServices.Instance.WriteLine<Manager.DisplayInfo>("InitConnectorFeatures. Exception:" + exp.Message + exp.InnerException, LogLevel.Error);
            }

            //return
            return connectorFeatures;
        }

        /// <summary>
        /// Get adaptive sync capability and current setting for specified display
        /// </summary>
        /// <param name="displayID">Display ID</param>
        /// <param name="adaptiveSync">OutPut AdaptiveSync Dat</param>
        public static NativeMethods.NTStatus GetAdaptiveSyncInfo(int displayID, ref AdaptiveSync adaptiveSync)
        {
            NativeMethods.NTStatus eStatus;
            try
            {
                // A new escape interface is obtained for each call; nothing is cached between
                // calls.
                IEscapeInterface escPtr = new EscapeCall().GetEscapeInterface(displayID);
                eStatus = escPtr.GetAdaptiveSyncInfo(displayID, escPtr.AdapterID, ref adaptiveSync);
            }
            catch (Exception exp)
            {
                // Any exception becomes Unsuccessful, so callers only need to check the returned
                // status.
                eStatus = NativeMethods.NTStatus.Unsuccessful;
                LoggingServices.Instance.WriteLine<Manager.DisplayInfo>("GetAdaptiveSyncInfo. Exception:" + exp.Message + exp.InnerException, LogLevel.Error);
            }

            return eStatus;
        }

        /// <summary>
        /// Set IT content. The value can be read for the one previously retrieve DriverValues
        /// </summary>
        /// <param name="displayID"></param>
        /// <param name="itContent"></param>
        /// <returns></returns>
        public static NativeMethods.NTStatus SetDisplayProcessing(int displayID, ITContent itContent)
        {
            NativeMethods.NTStatus eStatus;
            try
            {
                // A fresh ConnectorFeatures is sent with only displayProcessing marked as
                // supported, so the setter can tell which option the request is meant to change.
                ConnectorFeatures feature = new ConnectorFeatures();
                feature.displayProcessing.Supported = true;
                feature.displayProcessing.CurrentITContent = itContent;

                IEscapeInterface escPtr = new EscapeCall().GetEscapeInterface(displayID);
                eStatus = escPtr.SetHDMIConectorInfo(displayID, feature);
            }
            catch (Exception exp)
            {
                eStatus = NativeMethods.NTStatus.Unsuccessful;
                LoggingServices.Instance.WriteLine<Manager.DisplayInfo>("SetDisplayProcessing. Exception:" + exp.Message + exp.InnerException, LogLevel.Error);
            }

            return eStatus;
        }

        /// <summary>
        /// Set QuantizationRange preference. The value can be read for the one previously retrieve DriverValues
        /// </summary>
        /// <param name="displayID"></param>
        /// <param name="qRange"></param>
        /// <returns></returns>
        public static NativeMethods.NTStatus SetQuantizationRange(int displayID, QRange qRange)
        {
            NativeMethods.NTStatus eStatus;
            try
            {
                // Only quantizationRange is marked as supported in this request; the other options
                // keep their defaults.
                ConnectorFeatures feature = new ConnectorFeatures();
                feature.quantizationRange.Supported = true;
                feature.quantizationRange.CurrentQRange = qRange;

                IEscapeInterface escPtr = new EscapeCall().GetEscapeInterface(displayID);

                eStatus = escPtr.SetHDMIConectorInfo(displayID, feature);
            }
            catch (Exception exp)
            {
                eStatus = NativeMethods.NTStatus.Unsuccessful;
                LoggingServices.Instance.WriteLine<Manager.DisplayInfo>("SetQuantizationRange. Exception:" + exp.Message + exp.InnerException, LogLevel.Error);
            }

            return eStatus;
        }

        /// <summary>
        /// Set Aspect Ratio preference. The value can be read for the one previously retrieve DriverValues
        /// </summary>
        /// <param name="displayID"></param>
        /// <param name="ratio"></param>
        /// <returns></returns>
        public static NativeMethods.NTStatus SetAspectRatio(int displayID, AspectRatioFlags ratio)
        {
            NativeMethods.NTStatus eStatus;
            try
            {
                // Only aspectRatio is marked as supported. The ratio is passed as given, without
                // checking it against SupportedRatios.
                ConnectorFeatures feature = new ConnectorFeatures();
                feature.aspectRatio.Supported = true;
                feature.aspectRatio.CurrentRatio = ratio;

                IEscapeInterface escPtr = new EscapeCall().GetEscapeInterface(displayID);
                eStatus = escPtr.SetHDMIConectorInfo(displayID, feature);
            }
            catch (Exception exp)
            {
                eStatus = NativeMethods.NTStatus.Unsuccessful;
                LoggingServices.Instance.WriteLine<Manager.DisplayInfo>("SetAspectRatio. Exception:" + exp.Message + exp.InnerException, LogLevel.Error);
            }

            return eStatus;
        }

        /// <summary>
        /// Get all HDMI features supported by the display
        /// </summary>
        /// <param name="displayID"></param>
        /// <param name="connector"></param>
        /// <returns></returns>
        private static NativeMethods.NTStatus GetHDMIInfo(int displayID, ref ConnectorFeatures connector)
        {
            NativeMethods.NTStatus eStatus;
            try
            {
                IEscapeInterface escPtr = new EscapeCall().GetEscapeInterface(displayID);
                // connector is filled in place, so fields set before this call, such as adaptive
                // sync, survive unless the driver overwrites them.
                eStatus = escPtr.GetHDMIConectorInfo(displayID, ref connector);
            }
            catch (Exception exp)
            {
                eStatus = NativeMethods.NTStatus.Unsuccessful;
                LoggingServices.Instance.WriteLine<Manager.DisplayInfo>("GetHDMIInfo. Exception:" + exp.Message + exp.InnerException, LogLevel.Error);
            }

            return eStatus;
        }
    }
}

/*
 * Exposes display reads and writes through a byte-array calling convention. A GUID string selects
 * one DisplaySDKHandler operation, whose asynchronous result is waited on synchronously and
 * returned as bytes. Status comes back through the errorCode out parameter: 0 when dispatched, -1
 * for an unknown GUID and -2 on an exception, with a COMUtil code payload returned on failure. A
 * fresh handler is created for each call, so nothing is kept between calls.
 */
using System;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Util;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK
{
    public class DisplayCOMInterface
    {
        public byte[] GetDisplayData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            // errorCode starts at 0, so a successful dispatch reports 0 while the byte payload
            // comes straight from the handler.
            errorCode = 0;
            try
            {
                switch (strGUID)
                {
                    case "e74e2a4d-65bb-4619-b61c-1ad417248028":
                        IDisplaySDKHandler displaySDKHandler_getEDID = new DisplaySDKHandler();
                        // GetAwaiter().GetResult() blocks the calling thread until the handler
                        // finishes. It rethrows a failure as its original exception rather than an
                        // AggregateException, so the catch below logs the real message.
                        return displaySDKHandler_getEDID.GetDisplayEDID().GetAwaiter().GetResult();
                    case "69e1a7f2-2d29-4c62-85d7-6b1c4200022e":
                        IDisplaySDKHandler displaySDKHandler_adapters = new DisplaySDKHandler();
                        return displaySDKHandler_adapters.GetDisplayAdapters().GetAwaiter().GetResult();
                    case "6463195a-47c7-4112-be9d-759e24871b92":
                        IDisplaySDKHandler displaySDKHandler_getCOLORYCbCr = new DisplaySDKHandler();
                        return displaySDKHandler_getCOLORYCbCr.GetDisplayColorHSY().GetAwaiter().GetResult();
                    case "79683416-e8b3-483f-a755-aca79ea31fba":
                        IDisplaySDKHandler displaySDKHandler_getSharpness = new DisplaySDKHandler();
                        return displaySDKHandler_getSharpness.GetDisplaySharpness().GetAwaiter().GetResult();
                    // An unrecognised GUID, including null, which matches no case, yields -1 and
                    // the COMUtil 101 payload instead of throwing.
                    default:
                        errorCode = -1;
                        return COMUtil.GetCode(101);
                }
            }
            catch (Exception ex)
            {
                errorCode = -2;
                LoggingServices.Instance.WriteLine<DisplayCOMInterface>($"GetDisplayData. Exception:{ex.Message}{ex.InnerException?.ToString()}", LogLevel.Error);
                return COMUtil.GetCode(-2);
            }
        }

        /// <summary>
        /// Write path: inputByteData is handed unchanged to the selected setter, which parses it.
        /// Error handling mirrors GetDisplayData, and the log line also records the GUID.
        /// </summary>
        public byte[] SetDisplayData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            errorCode = 0;
            try
            {
                switch (strGUID)
                {
                    case "5d836616-e1a5-45aa-8732-be3521b6944e":
                        IDisplaySDKHandler displaySDKHandler_setDisplayColorHSY = new DisplaySDKHandler();
                        return displaySDKHandler_setDisplayColorHSY.SetDisplayColorHueSaturation(inputByteData).GetAwaiter().GetResult();
                    case "658494d8-38d5-4657-941a-fe2fc4069ddd":
                        IDisplaySDKHandler displaySDKHandler_setDisplayColorYCbCr = new DisplaySDKHandler();
                        return displaySDKHandler_setDisplayColorYCbCr.SetDisplayColorYCbCr(inputByteData).GetAwaiter().GetResult();
                    case "c990894c-3dd3-49f2-ab62-43ddce17f56a":
                        IDisplaySDKHandler displaySDKHandler_setUpscalingFilterSharpness = new DisplaySDKHandler();
                        return displaySDKHandler_setUpscalingFilterSharpness.SetDisplaySharpness(inputByteData).GetAwaiter().GetResult();
                    default:
                        errorCode = -1;
                        return COMUtil.GetCode(101);
                }
            }
            catch (Exception ex)
            {
                errorCode = -2;
                LoggingServices.Instance.WriteLine<DisplayCOMInterface>($"SetDisplayData. GUID: {strGUID} Exception:{ex.Message}{ex.InnerException?.ToString()}", LogLevel.Error);
                return COMUtil.GetCode(-2);
            }
        }
    }
}

/*
 * Routes COM display requests to DisplaySDKHandler by GUID string and returns the handler's byte
 * result. GetDisplayData handles four query GUIDs and never reads inputByteData. SetDisplayData
 * passes inputByteData to one of three setter GUIDs. A GUID that matches no case sets errorCode to
 * -1 and returns the NOT_IMPLEMENTED bytes from COMUtil.GetCode. Any exception sets errorCode to
 * ErrorCode.FAILURE, is logged, and returns the FAILURE bytes.
 */
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Util;
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.SDK
{
    public class DisplayCOMInterface
    {
        /// <summary>
        /// errorCode stays 0 when a handler returns normally. Each call creates a new
        /// DisplaySDKHandler and blocks on it with GetAwaiter().GetResult(), so handler exceptions
        /// reach the catch block below.
        /// </summary>
        public byte[] GetDisplayData(String strGUID, byte[] inputByteData, out int errorCode)
        {
            errorCode = 0;
            try
            {
                // A string switch compares exactly and case-sensitively. An uppercase or
                // brace-wrapped form of a listed GUID therefore falls to the default branch.
                switch (strGUID)
                {
                    case "e74e2a4d-65bb-4619-b61c-1ad417248028":
                        return ((IDisplaySDKHandler)new DisplaySDKHandler()).GetDisplayEDID().GetAwaiter().GetResult();
                    case "69e1a7f2-2d29-4c62-85d7-6b1c4200022e":
                        return ((IDisplaySDKHandler)new DisplaySDKHandler()).GetDisplayAdapters().GetAwaiter().GetResult();
                    case "6463195a-47c7-4112-be9d-759e24871b92":
                        return ((IDisplaySDKHandler)new DisplaySDKHandler()).GetDisplayColorHSY().GetAwaiter().GetResult();
                    case "79683416-e8b3-483f-a755-aca79ea31fba":
                        return ((IDisplaySDKHandler)new DisplaySDKHandler()).GetDisplaySharpness().GetAwaiter().GetResult();
                    default:
                        errorCode = -1;
                        return COMUtil.GetCode((int)ErrorCode.NOT_IMPLEMENTED);
                }
            }
            catch (Exception ex)
            {
                errorCode = (int)ErrorCode.FAILURE;
                LoggingServices.Instance.WriteLine<DisplayCOMInterface>("GetDisplayData. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return COMUtil.GetCode((int)ErrorCode.FAILURE);
            }
        }

        public byte[] SetDisplayData(String strGUID, byte[] inputByteData, out int errorCode)
        {
            errorCode = 0;
            try
            {
                switch (strGUID)
                {
                    case "5d836616-e1a5-45aa-8732-be3521b6944e":
                        return ((IDisplaySDKHandler)new DisplaySDKHandler()).SetDisplayColorHueSaturation(inputByteData).GetAwaiter().GetResult();
                    case "658494d8-38d5-4657-941a-fe2fc4069ddd":
                        return ((IDisplaySDKHandler)new DisplaySDKHandler()).SetDisplayColorYCbCr(inputByteData).GetAwaiter().GetResult();
                    case "c990894c-3dd3-49f2-ab62-43ddce17f56a":
                        return ((IDisplaySDKHandler)new DisplaySDKHandler()).SetDisplaySharpness(inputByteData).GetAwaiter().GetResult();
                    default:
                        errorCode = -1;
                        return COMUtil.GetCode((int)ErrorCode.NOT_IMPLEMENTED);
                }
            }
            catch (Exception ex)
            {
                errorCode = (int)ErrorCode.FAILURE;
                // Unlike the log line in GetDisplayData, this one also records the GUID, which
                // helps tell the three setters apart in the log.
                LoggingServices.Instance.WriteLine<DisplayCOMInterface>("SetDisplayData. GUID: " + strGUID + " Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return COMUtil.GetCode((int)ErrorCode.FAILURE);
            }
        }
    }
}

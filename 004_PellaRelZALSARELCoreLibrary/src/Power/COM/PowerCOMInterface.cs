using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Util;
using System;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.Power.COM
{
    /// <summary>
    /// Answers power data requests from an external caller; each request is picked by a command
    /// GUID string and results come back as serialized bytes.
    /// </summary>
    public class PowerCOMInterface
    {
        /// <summary>
        /// Get the Power Data object for the GUID
        /// </summary>
        /// <param name="strGUID">GUID contains the command type</param>
        /// <param name="errorCode">Error Code</param>
        /// <returns>Byte data </returns>
        public byte[] GetPowerData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            // Zero means success; -1 marks an unknown command and -2 an exception, each paired
            // with error bytes from COMUtil.
            errorCode = 0;
            try
            {
                // Matching is an exact, case-sensitive string compare, so an upper-case or braced
                // GUID falls through to the unknown-command error.
                if (strGUID != null && strGUID == "0d97108e-d009-4461-9220-854f1981d5df")
                {
                    // Get DPTF Power Data
                    return GetPowerParams().GetAwaiter().GetResult();
                }

                // A null GUID also lands here, since the null check only guards the compare.
                errorCode = -1;
                return COMUtil.GetErrorCode(101);
            }
            catch (Exception ex)
            {
                errorCode = -2;
                LoggingServices.Instance.WriteLine<PowerCOMInterface>($"GetPowerData. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
                return COMUtil.GetErrorCode(-2);
            }
        }

        public int SetDisplayData(string strGUID, byte[] inputByteData)
        {
            // Both branches return a status code and the input is never read, so no data is ever
            // set here.
            if (COMUtil.IsUserAdministrator())
            {
                return 101;
            }
            return 50;
        }

        /// <summary>
        /// Get the Power Params
        /// </summary>
        /// <returns>Power list</returns>
        private async Task<byte[]> GetPowerParams()
        {
            try
            {
                // Param1 selects the request sent to the driver; the other fields stay zero.
                PC_ESCAPE_KPE_DPTF_DATA input = new PC_ESCAPE_KPE_DPTF_DATA()
                {
                    Operation = 0,
                    Status = 0,
                    Param1 = 0x504D545F,
                    Param2 = 0,
                    Param3 = 0,
                    Param4 = 0,
                    Param5 = 0,
                };
                PC_ESCAPE_KPE_DPTF_DATA output = new PC_ESCAPE_KPE_DPTF_DATA()
                {
                    Operation = 0,
                    Status = 0,
                    Param1 = 0,
                    Param2 = 0,
                    Param3 = 0,
                    Param4 = 0,
                    Param5 = 0,
                };
                EscapeCall e = EscapeCall.GetEscapeInterface();
                // When no escape interface exists the call is skipped and the zeroed output is
                // still serialized, so the caller gets bytes that look like a result.
                if (e != null)
                {
                    LoggingServices.Instance.WriteLine<PowerCOMInterface>($"Calling DPTF", LogLevel.Debug);
                    NativeMethods.NTStatus status = e.ProcessKMDDTPFCall(ref input, ref output);
                    // A failed driver status is only logged; the output is returned as if the call
                    // had worked and errorCode stays 0.
                    if (status == NativeMethods.NTStatus.STATUS_SUCCESS)
                    {
                        LoggingServices.Instance.WriteLine<PowerCOMInterface>($"Calling DPTF - Success", LogLevel.Debug);
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<PowerCOMInterface>($"Calling DPTF - Failed", LogLevel.Debug);
                    }
                }

                byte[] outputPayload = MemoryStreamManager.ObjectToByteArrays(output);
                return await Task.FromResult(outputPayload);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PowerCOMInterface>($"GetPowerParams. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
                // Returning null here means GetPowerData hands back null with errorCode 0, not the
                // error bytes.
                return null;
            }
        }
    }
}

using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Power.SDK.Model;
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
                    byte[] powerData = GetPowerParams().GetAwaiter().GetResult();
                    if (powerData == null)
                    {
                        errorCode = -2;
                        return COMUtil.GetCode(-2);
                    }
                    return powerData;
                }

                // A null GUID also lands here, since the null check only guards the compare.
                errorCode = -1;
                return COMUtil.GetCode(101);
            }
            catch (Exception ex)
            {
                errorCode = -2;
                LoggingServices.Instance.WriteLine<PowerCOMInterface>($"GetPowerData. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
                return COMUtil.GetCode(-2);
            }
        }

        public byte[] SetPowerData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            // Both branches return a status code and the input is never read, so no data is ever
            // set here.
            if (COMUtil.IsUserAdministrator())
            {
                errorCode = 101;
                return COMUtil.GetCode(errorCode);
            }
            errorCode = 50;
            return COMUtil.GetCode(errorCode);
        }

        /// <summary>
        /// Get the Power Params
        /// </summary>
        /// <returns>Power list</returns>
        private async Task<byte[]> GetPowerParams()
        {
            try
            {
                // A read of the parameter the driver codes as Param1 0x504D545F, the temperature;
                // the driver's reply is the typed value.
                SDKInputGetDPTFParams input = new SDKInputGetDPTFParams()
                {
                    OPERATIONType = KPE_OPERATION.KPE_GET_HANDLER,
                    ParamType = DPTF_OPS.DPTF_KPE_DGFX_GET_TEMP,
                };
                KPE_DATA output = new KPE_DATA();
                IEscapeInterface e = new EscapeCall().GetEscapeInterface();
                // When no escape interface exists the call is skipped and null is returned.
                if (e != null)
                {
                    LoggingServices.Instance.WriteLine<PowerCOMInterface>($"Calling DPTF", LogLevel.Debug);
                    NativeMethods.NTStatus status = e.ProcessGetKMDDTPFCall(input, ref output);
                    // A failed driver status is logged and null is returned.
                    if (status == NativeMethods.NTStatus.STATUS_SUCCESS)
                    {
                        LoggingServices.Instance.WriteLine<PowerCOMInterface>($"Calling DPTF - Success", LogLevel.Debug);
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<PowerCOMInterface>($"Calling DPTF - Failed", LogLevel.Debug);
                        return null;
                    }
                }
                else
                {
                    return null;
                }

                byte[] outputPayload = DriverInterface<KPE_DATA>.GetByteArray(output);
                return await Task.FromResult(outputPayload);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PowerCOMInterface>($"GetPowerParams. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
                // Returning null here makes GetPowerData hand back the error bytes with errorCode -2.
                return null;
            }
        }
    }
}

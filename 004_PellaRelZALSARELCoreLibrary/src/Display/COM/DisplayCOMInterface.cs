using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Util;
using System;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.COM
{
    /// <summary>
    /// Answers display requests from an external caller by command GUID, returning the connected
    /// displays' EDID data as serialized bytes.
    /// </summary>
    public class DisplayCOMInterface
    {
        /// <summary>
        /// Get the display Properties object for the GUID
        /// </summary>
        /// <param name="strGUID">GUID contains the command type</param>
        /// <param name="inputByteData">input Byte Data</param>
        /// <param name="errorCode">Error Code</param>
        /// <returns>Byte data </returns>
        public byte[] GetDisplayData(string strGUID, byte[] inputByteData, out int errorCode)
        {
            // Zero means success; -1 marks an unknown or null GUID and -2 a caught exception.
            errorCode = 0;
            try
            {
                // Exact, case-sensitive compare, so only this lower-case form without braces
                // selects the EDID request.
                if (strGUID != null && strGUID == "e74e2a4d-65bb-4619-b61c-1ad417248028")
                {
                    // Get EDID
                    return GetDisplayEDID().GetAwaiter().GetResult();
                }

                errorCode = -1;
                return COMUtil.GetErrorCode(101);
            }
            catch (Exception ex)
            {
                errorCode = -2;
                LoggingServices.Instance.WriteLine<DisplayCOMInterface>($"GetDisplayData. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
                return COMUtil.GetErrorCode(-2);
            }
        }

        /// <summary>
        /// Set the Dispaly Data for the Command
        /// </summary>
        /// <param name="strGUID">GUID contains the command type</param>
        /// <param name="inputByteData">input Byte Data</param>
        /// <returns>Error code</returns>
        public int SetDisplayData(string strGUID, byte[] inputByteData)
        {
            // Always returns a code and never reads the input; only the caller's admin status
            // changes the result.
            if (COMUtil.IsUserAdministrator())
            {
                return 101;
            }
            return 50;
        }

        /// <summary>
        /// Gets the Display EDID details
        /// </summary>
        /// <returns>EDID list as bytes</returns>
        private async Task<byte[]> GetDisplayEDID()
        {
            try
            {
                DisplayEDIDPayloadCollection edidList = new DisplayEDIDPayloadCollection();
                DisplayEDIDRequestPayload input = new DisplayEDIDRequestPayload();
                // Forcing enumeration asks for a fresh list of connected displays rather than a
                // cached one.
                input.ForceEnumeration = true;
                // The request and reply cross the display handler as JSON, so the payload types
                // must keep matching property names.
                string displayProperties = await new DisplayHandlerCore().GetDisplayInformation(JsonConvert.SerializeObject(input));
                edidList = JsonConvert.DeserializeObject<DisplayEDIDPayloadCollection>(displayProperties);
                byte[] outputPayload = MemoryStreamManager.ObjectToByteArrays(edidList);
                return await Task.FromResult(outputPayload);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplayCOMInterface>($"GetDisplayEDID. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
                // On failure the exception is passed on so GetDisplayData reports errorCode -2.
                throw;
            }
        }
    }
}

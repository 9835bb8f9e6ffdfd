/*
 * Offers string-based GetDisplayData and SetDisplayData that return the string SvcUtil.GetCode
 * produces for an ErrorCode value.
 */
using CoreWCF;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Util;
using System;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Svc
{
    public class DisplaySvcInterface
    {
        /// <summary>
        /// Returns the NOT_IMPLEMENTED code for any GUID and never reads inputData. The catch
        /// branch would log the GUID and return the FAILURE code.
        /// </summary>
        public async Task<string> GetDisplayData(string strGUID, string inputData)
        {
            try
            {
                return await Task.FromResult(SvcUtil.GetCode((int)ErrorCode.NOT_IMPLEMENTED));
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplaySvcInterface>("GetDisplayData. GUID: " + strGUID + " Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return await Task.FromResult(SvcUtil.GetCode((int)ErrorCode.FAILURE));
            }
        }

        /// <summary>
        /// Works like GetDisplayData: the NOT_IMPLEMENTED code for any request, and the FAILURE
        /// code after a logged exception.
        /// </summary>
        public async Task<string> SetDisplayData(string strGUID, string inputData)
        {
            try
            {
                return await Task.FromResult(SvcUtil.GetCode((int)ErrorCode.NOT_IMPLEMENTED));
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DisplaySvcInterface>("SetDisplayData. GUID: " + strGUID + " Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return await Task.FromResult(SvcUtil.GetCode((int)ErrorCode.FAILURE));
            }
        }
    }
}

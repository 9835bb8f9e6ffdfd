/*
 * Service-facing video get and set calls that answer with JSON from SvcUtil.GetCode. Neither
 * method reads inputData: the try path returns code 101, and an exception is logged with the
 * caller's GUID and answered with code -2.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Util;
using System;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.Video.Svc
{
    public class VideoSvcInterface
    {
        public async Task<string> GetVideoData(string strGUID, string inputData)
        {
            try
            {
                // Task.FromResult gives an already finished task, so the await completes at once
                // and the method runs synchronously.
                string cData = await Task.FromResult(SvcUtil.GetCode(101));
                return cData;
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<VideoSvcInterface>("GetVideoData. GUID: " + strGUID + " Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
                string cData = await Task.FromResult(SvcUtil.GetCode(-2));
                return cData;
            }
        }

        public async Task<string> SetVideoData(string strGUID, string inputData)
        {
            try
            {
                string cData = await Task.FromResult(SvcUtil.GetCode(101));
                return cData;
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<VideoSvcInterface>("SetVideoData. GUID: " + strGUID + " Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
                string cData = await Task.FromResult(SvcUtil.GetCode(-2));
                return cData;
            }
        }
    }
}

/*
 * Forwards every call of the IIGCC contract to a worker: pings go to a ping service, each settings
 * area's Get and Set pair goes to that area's service interface, driver update data goes to the
 * DSA manager, and driver registry reads go to the static RegistryService. The GUID string and
 * input string pass through unchanged. Each returned task is handed back as it is, not awaited
 * here, so results and exceptions reach the caller through that task. No state is kept beyond the
 * workers themselves.
 */
using Microsoft.Win32;
using PellaRel.ZALSAREL.CommunicationService;
using PellaRel.ZALSAREL.CoreLibrary.Display.Svc;
using PellaRel.ZALSAREL.CoreLibrary.DSA;
using PellaRel.ZALSAREL.CoreLibrary.Power.Svc;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Svc;
using PellaRel.ZALSAREL.CoreLibrary.Video.Svc;

namespace PellaRel.ZALSAREL.WinService
{
    /// <summary>
    /// The service behind the pipe endpoint: hands each operation of <see cref="IIGCC"/> to the core
    /// class that does its work.
    /// </summary>
    public class IGCCService : IIGCC
    {
        /// <summary>
        /// The workers are created once with this object, so every call on the same IGCCService
        /// instance reaches the same worker instances.
        /// </summary>
        private readonly PingService _pingService = new PingService();
        private readonly DisplaySvcInterface _displaySvcInterface = new DisplaySvcInterface();
        private readonly SystemSvcInterface _systemSvcInterface = new SystemSvcInterface();
        private readonly PowerSvcInterface _powerSvcInterface = new PowerSvcInterface();
        private readonly VideoSvcInterface _videoSvcInterface = new VideoSvcInterface();
        private readonly DSAManager _dsaManager = new DSAManager();

        public int PingInt(int n1)
        {
            // The answer is whatever the ping service returns for the same argument; nothing is
            // checked or changed on the way.
            return _pingService.PingInt(n1);
        }

        public double PingDouble(double n1)
        {
            return _pingService.PingDouble(n1);
        }

        public string PingStr(string str)
        {
            return _pingService.PingStr(str);
        }

        /// <summary>
        /// The Get and Set calls of one area share one worker, so a Set and a later Get on this
        /// instance go to the same object.
        /// </summary>
        public Task<string> GetDisplaySettings(string strGUID, string inputData)
        {
            return _displaySvcInterface.GetDisplayData(strGUID, inputData);
        }

        public Task<string> SetDisplaySettings(string strGUID, string inputData)
        {
            return _displaySvcInterface.SetDisplayData(strGUID, inputData);
        }

        public Task<string> GetSystemSettings(string strGUID, string inputData)
        {
            return _systemSvcInterface.GetSystemData(strGUID, inputData);
        }

        public Task<string> SetSystemSettings(string strGUID, string inputData)
        {
            return _systemSvcInterface.SetSystemData(strGUID, inputData);
        }

        public Task<string> GetPowerSettings(string strGUID, string inputData)
        {
            return _powerSvcInterface.GetPowerData(strGUID, inputData);
        }

        public Task<string> SetPowerSettings(string strGUID, string inputData)
        {
            return _powerSvcInterface.SetPowerData(strGUID, inputData);
        }

        public Task<string> GetVideoSettings(string strGUID, string inputData)
        {
            return _videoSvcInterface.GetVideoData(strGUID, inputData);
        }

        public Task<string> SetVideoSettings(string strGUID, string inputData)
        {
            return _videoSvcInterface.SetVideoData(strGUID, inputData);
        }

        /// <summary>
        /// Unlike the settings calls, this one takes only a payload and no GUID string.
        /// </summary>
        public Task<string> GetDriverUpdateDataAsync(string inputPayload)
        {
            return _dsaManager.GetDriverUpdateDataAsync(inputPayload);
        }

        /// <summary>
        /// Reads a DWORD of the graphics driver's registry key.
        /// </summary>
        public int GetRegDriverInfo(string strKeyValue, RegistryValueKind valueKind)
        {
            // The value is read as int, so this call always asks RegistryService for that form,
            // while valueKind is passed on as given.
            return RegistryService.GetRegDriverInfo<int>(strKeyValue, valueKind);
        }
    }
}

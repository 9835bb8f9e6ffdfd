/*
 * Persists D3D driver data and system info to the backend database through
 * DataAccessManager.Instance.BackendDatabase. The settings methods turn Latin-1 text back into
 * bytes, build a record that carries the adapter LUID as two int parts, and await the save. Every
 * method logs an exception and returns false instead of throwing.
 */
using PellaRel.ZALSAREL.CoreLibrary.DataAccessService;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System;
using System.Text;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D
{
    public class D3DManager
    {
        public async Task<bool> SetD3DSettingsAsync(string appName, string data, LUID luid)
        {
            try
            {
                // The text is assumed to come from a Latin-1 decode of the original bytes, so each
                // character comes back as its original byte.
                byte[] byteData = Encoding.Latin1.GetBytes(data);

                // The application name is the record Id, so saving the same name again targets the
                // same record.
                var d3dAppSettings = new D3DAppDriverData()
                {
                    Id = appName,
                    ByteData = byteData,
                    LUIDHigh = (int)luid.HighPart,
                    LUIDLow = (int)luid.LowPart,
                };

                return await DataAccessManager.Instance.BackendDatabase.D3DDataSaveAsync(d3dAppSettings);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<D3DManager>("SetD3DSettings. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
                return await Task.FromResult(false);
            }
        }

        public async Task<bool> DeleteD3DSettingsAsync(string appName)
        {
            try
            {
                // Deletion is keyed only by application name, so it is not tied to any one adapter
                // LUID.
                LoggingServices.Instance.WriteLine<D3DManager>("DeleteD3DSettings. AppName: " + appName, LogLevel.Debug, null, LogFilters.None);

                return await DataAccessManager.Instance.BackendDatabase.D3DDataDeleteAsync(appName);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<D3DManager>("DeleteD3DSettings. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
                return await Task.FromResult(false);
            }
        }

        public async Task<bool> SetD3DGlobalSettingsAsync(LUID luid, string data)
        {
            try
            {
                LoggingServices.Instance.WriteLine<D3DManager>("SetD3DGlobalSettingsAsync. Data: " + data, LogLevel.Debug, null, LogFilters.None);

                byte[] byteData = Encoding.Latin1.GetBytes(data);

                // The record has no name, only the LUID parts and the bytes, so there is one
                // global record per adapter.
                var d3dGlobalSettings = new D3DGlobalSettingData()
                {
                    ByteData = byteData,
                    LUIDHigh = (int)luid.HighPart,
                    LUIDLow = (int)luid.LowPart,
                };

                return await DataAccessManager.Instance.BackendDatabase.D3DDataSaveAsync(d3dGlobalSettings);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<D3DManager>("SetD3DGlobalSettingsAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
                return await Task.FromResult(false);
            }
        }

        public async Task<bool> SetCoreFamilySystemInfoAsync(string data)
        {
            try
            {
                LoggingServices.Instance.WriteLine<D3DManager>("SetCoreFamilySystemInfoAsync. Data: " + data, LogLevel.Debug, null, LogFilters.None);
                // The data string is stored as given, under the name of the CoreFamily enum
                // member.
                var system = new SystemData()
                {
                    Name = SystemInfoType.CoreFamily.ToString(),
                    Value = data,
                };

                return await DataAccessManager.Instance.BackendDatabase.SystemInfoSaveAsync(system);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<D3DManager>("SetCoreFamilySystemInfoAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
                return await Task.FromResult(false);
            }
        }
    }
}

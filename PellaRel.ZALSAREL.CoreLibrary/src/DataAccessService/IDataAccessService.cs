/*
 * Async contract for the backend store: connection strings, plus saving, retrieving and deleting
 * D3D, display colour, system, GPU affinity and profile-table data.
 */
using LiteDB;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.DataAccessService
{
    public interface IDataAccessService
    {
        Task<ConnectionString> GetConnectionStringAsync();
        Task<ConnectionString> GetNGCCConnectionStringAsync();
        Task<bool> D3DDataDeleteAsync(string appName);
        /// <summary>
        /// The compiler picks the overload from the argument's declared type.
        /// </summary>
        Task<bool> D3DDataSaveAsync(D3DData data);
        Task<bool> D3DDataSaveAsync(D3DAppDriverData data);
        Task<bool> D3DDataSaveAsync(D3DGlobalSettingData data);
        Task<bool> DisplayColorDataHSYSaveAsync(DisplayColorTable data);
        Task<bool> SystemInfoSaveAsync(SystemData data);
        Task<bool> DxDBGPUAffinityDataSave(DxDBAffinityData data);
        Task<bool> DxDBGPUAffinityDataSave(DXDBGPUAffinity data);
        Task<bool> SaveProfileTableAsync(string profileTableStr);
        /// <summary>
        /// Unlike the D3DAppDriverData overload below, this one returns only a bool, not data.
        /// </summary>
        Task<bool> D3DDataRetrievalAsync(D3DData data);
        Task<D3DAppDriverReturnData> D3DDataRetrievalAsync(D3DAppDriverData data);
        Task<D3DGlobalAppDriverReturnData> D3DGlobalDataRetrievalAsync(LUID luid);
        Task<DisplayColorTable> DisplayDataRetrievalAsync(DisplayColorTable data);
        Task<DxDBAffinityData> DxDBAffinityDataRetrievalAsync(DxDBAffinityData data);
        Task<DXDBGPUAffinity> DxDBAffinityDataRetrievalAsync(DXDBGPUAffinity data);
        /// <summary>
        /// Profiles are read by int id but saved as a single string.
        /// </summary>
        Task<string> GetProfileTableAsync(int ProfileId);
    }
}

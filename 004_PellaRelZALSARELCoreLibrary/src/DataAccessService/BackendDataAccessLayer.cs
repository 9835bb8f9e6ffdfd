/*
 * Declares the asynchronous persistence contract for backend records. Connection strings come back
 * as LiteDB ConnectionString objects, and every save method reports its outcome as a bool. Several
 * retrieval methods take a record as the query and return a result record, while others take an
 * adapter LUID or a profile number. Callers can rely only on the Task signatures declared here,
 * because implementations choose the storage. A small enum of settings-profile kinds sits next to
 * the interface.
 */
using LiteDB;
using System.Threading.Tasks;

//***************************** DB Access Layer for BackendLibrary ***************************
namespace PellaRel.ZALSAREL.CoreLibrary.DataAccessService
{
    public interface IDataAccessService
    {
        Task<ConnectionString> GetConnectionStringAsync();

        Task<ConnectionString> GetNGCCConnectionStringAsync();

        Task<bool> D3DDataDeleteAsync(string appName);

        Task<bool> D3DDataSaveAsync(Model.Backend.D3DData data);
        Task<bool> D3DDataSaveAsync(Model.Backend.D3DAppDriverData data);
        Task<bool> D3DDataSaveAsync(Model.Backend.D3DGlobalSettingData data);

        Task<bool> DisplayColorDataHSYSaveAsync(Model.Backend.DisplayColorTable data);

        Task<bool> SystemInfoSaveAsync(Model.Backend.SystemData data);

        Task<bool> DxDBGPUAffinityDataSave(Model.Backend.DxDBAffinityData data);
        Task<bool> DxDBGPUAffinityDataSave(Model.Backend.DXDBGPUAffinity data);
        Task<bool> SaveProfileTableAsync(string profileTableStr);
        /// <summary>
        /// This overload returns only a bool, while the one below returns a result record; the
        /// compiler picks between them by the argument's static type.
        /// </summary>
        Task<bool> D3DDataRetrievalAsync(Model.Backend.D3DData data);

        Task<Model.Backend.D3DAppDriverReturnData> D3DDataRetrievalAsync(Model.Backend.D3DAppDriverData data);

        Task<Model.Backend.D3DGlobalAppDriverReturnData> D3DGlobalDataRetrievalAsync(Model.Backend.LUID luid);

        Task<Model.Backend.DisplayColorTable> DisplayDataRetrievalAsync(Model.Backend.DisplayColorTable data);

        Task<Model.Backend.DxDBAffinityData> DxDBAffinityDataRetrievalAsync(Model.Backend.DxDBAffinityData data);
        Task<Model.Backend.DXDBGPUAffinity> DxDBAffinityDataRetrievalAsync(Model.Backend.DXDBGPUAffinity data);
        Task<string> GetProfileTableAsync(int ProfileId);
    }

    /// <summary>
    /// Every value is set explicitly, so stored numbers keep their meaning if members are
    /// reordered.
    /// </summary>
    public enum SettingsProfileType
    {
        DefaultSetting = 0,
        IntelOptimized = 1,
        Custom = 2
    }

}

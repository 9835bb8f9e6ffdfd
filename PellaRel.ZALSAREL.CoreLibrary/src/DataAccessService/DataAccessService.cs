/*
 * Wraps LiteDB file databases for the backend, and each data method opens a LiteDatabase in a
 * using block for one short operation and closes it again, so no connection or state is kept
 * between calls. GetConnectionStringAsync and GetNGCCConnectionStringAsync build the settings for
 * two separate files under the machine-wide application data folder. Every data method awaits one
 * of them, directly or through DataAccessManager, before opening the database. Save methods look a
 * record up by a per-collection key (an Id, a name, a LUID pair or a display id with subtype) and
 * then insert or update it, while retrieval methods return a flag, a stored object or a sentinel
 * when nothing matches. Most failures are caught, logged through LoggingServices and reported as
 * false, null or a default object rather than thrown, and the two profile-table methods repeat
 * their work 1000 times and log averaged timings per phase.
 */
using System;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Threading.Tasks;
using LiteDB;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.DataAccessService.DBSecurity;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.DataAccessService
{
    /// <summary>
    /// Interface class for managing the database connection.Note:This access layer is for managing the 
    /// backend Database. The other classes which we might end up usinf are DataRepository.cs , IDataRepository.cs and 
    /// IRepository.
    /// </summary>
    public class DataAccessService : IDataAccessService
    {
        /// <summary>
        /// This function returns the connection string which will is needed to make connections 
        /// to the IGCCSvc.db in ProgramData folder
        /// </summary>
        /// <returns></returns>
        public async Task<ConnectionString> GetConnectionStringAsync()
        {
            // The object is created before the try, so a failure part way through still returns
            // it: fields set before the exception keep their values and later ones stay unset, so
            // a caller may receive a connection string with no Filename.
            ConnectionString connectstring = new ConnectionString();
            try
            {
                // The password is fetched again on every call, since this class keeps no field to
                // cache it.
                connectstring.Password = CredentialsProtection.GetDBPassword();
                string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // Resolves to a fixed two-level subfolder of the machine-wide application data
                // folder, which is shared by all users, rather than to a per-user profile path.
                string dllPath = System.IO.Path.Combine(appDataFolder, "Intel","GCC");
                // Directory.CreateDirectory does nothing when the folder already exists, so a
                // folder made by another process between this check and the call causes no error.
                if (!System.IO.Directory.Exists(dllPath))
                {
                    System.IO.Directory.CreateDirectory(dllPath);
                }
                connectstring.Filename = System.IO.Path.Combine(dllPath, "IGCCSvc.db");
                // Shared mode makes LiteDB open and close the file around each operation, guarded
                // by a system-wide mutex, so several processes can use the same file.
                connectstring.Connection = ConnectionType.Shared;
                // Upgrade lets LiteDB convert a data file in an older format when it is opened.
                connectstring.Upgrade = true;
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("GetConnectionString. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }
            // Task.FromResult gives an already completed task, so the await never yields and the
            // method runs synchronously despite its async signature.
            return await Task.FromResult(connectstring);
        }
        public async Task<ConnectionString> GetNGCCConnectionStringAsync()
        {
            // Same steps as GetConnectionStringAsync with a different subfolder and file name, so
            // the two databases are separate files that share one password.
            ConnectionString connectstring = new ConnectionString();
            try
            {
                connectstring.Password = CredentialsProtection.GetDBPassword();
                string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string dllPath = System.IO.Path.Combine(appDataFolder, "Intel","NGCC");
                if (!System.IO.Directory.Exists(dllPath))
                {
                    System.IO.Directory.CreateDirectory(dllPath);
                }
                connectstring.Filename = System.IO.Path.Combine(dllPath, "NGCC_CL.db");
                connectstring.Connection = ConnectionType.Shared;
                connectstring.Upgrade = true;
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("GetConnectionString. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }
            return await Task.FromResult(connectstring);
        }

        #region Delete in backend db

        /// <summary>
        /// This function deletes the value in backend DB for D3D app.
        /// </summary>
        /// <param name="appName">Value needed to delete.</param>
        /// <returns></returns>
        public async Task<bool> D3DDataDeleteAsync(string appName)
        {
            // A null or empty name is rejected before any database work and reported as false, the
            // same result as a failure.
            if (string.IsNullOrEmpty(appName))
            {
                return await Task.FromResult(false);
            }

            try
            {
                ConnectionString connectstring = await GetConnectionStringAsync();
                // Each call opens and disposes its own LiteDatabase, so the file is not held open
                // between calls.
                using (LiteDatabase db = new LiteDatabase(connectstring))
                {
                    ILiteCollection<D3DAppDriverData> backEndCollection = db.GetCollection<D3DAppDriverData>("D3DAppDriverData");

                    // Id is the document key by LiteDB's naming convention, so at most one record
                    // can match and FirstOrDefault picks it.
                    D3DAppDriverData checkAppPresentInBackEnd = backEndCollection.Find(x => x.Id == appName).FirstOrDefault();
                    if (checkAppPresentInBackEnd != null && !String.IsNullOrEmpty(checkAppPresentInBackEnd.Id))
                    {
                        // Delete removes by document key, so the matched string Id is passed as
                        // the key value.
                        backEndCollection.Delete(checkAppPresentInBackEnd.Id);
                        return await Task.FromResult(true);
                    }

                    // A missing record is logged at error level but still counts as success,
                    // because control falls through to return true below, so callers cannot tell a
                    // deletion from a no-op.
                    LoggingServices.Instance.WriteLine<DataAccessService>("D3DDataDeleteAsync. Record not found", LogLevel.Error);
                }
                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("D3DDataDeleteAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            // Reached only when an exception was caught.
            return await Task.FromResult(false);
        }


        #endregion

        #region Write to backend db

        /// <summary>
        /// This function updates the values to the Backend db for GPU Affinity in the settings tab.
        /// </summary>
        /// <param name="data">Value needed to update to backend DB</param>
        /// <returns></returns>
        public async Task<bool> D3DDataSaveAsync(D3DData data)
        {
            // Ids of zero or below are refused, which matches the check below that treats such
            // stored Ids as absent.
            if (data == null || data.Id <= 0)
            {
                return await Task.FromResult(false);
            }

            try
            {
                ConnectionString connectstring = await GetConnectionStringAsync();
                using (LiteDatabase db = new LiteDatabase(connectstring))
                {
                    ILiteCollection<D3DData> backEndCollection = db.GetCollection<D3DData>("D3DData");
                    // FindOne on Id compares against the document key, so it returns the single
                    // record for that key or null.
                    D3DData checkAppPresentInBackEnd = backEndCollection.FindOne(x => x.Id == data.Id);
                    // When no record is found, the caller's object is inserted as is. That path
                    // returns before EnsureIndex, so the index on Data is first created only when
                    // some record is updated.
                    if (checkAppPresentInBackEnd == null || checkAppPresentInBackEnd.Id <= 0)
                    {
                        backEndCollection.Insert(data);
                        return await Task.FromResult(true);
                    }

                    // The replacement carries only Id and Data from the input, and Update replaces
                    // the whole stored document, so any other fields the stored record had are not
                    // kept.
                    D3DData newData = new D3DData
                    {
                        Id = data.Id,
                        Data = data.Data,
                    };

                    // Update returns false when no document has that key, but the result is
                    // ignored and the method returns true either way.
                    backEndCollection.Update(newData);
                    // EnsureIndex only checks and returns once the index exists, so repeating it
                    // on every update is cheap. The index on Data serves the lookup by Data in
                    // D3DDataRetrievalAsync.
                    backEndCollection.EnsureIndex(x => x.Data);
                }
                
                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("D3DDataSaveAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            return await Task.FromResult(false);
        }

        /// <summary>
        /// This function updates the values to the Backend db for GPU Affinity.
        /// </summary>
        /// <param name="data">Value needed to update to backend DB</param>
        /// <returns></returns>
        public async Task<bool> D3DDataSaveAsync(D3DAppDriverData data)
        {
            // Id is a string key here, so null or empty is the invalid case rather than a
            // non-positive number.
            if (data == null || string.IsNullOrEmpty(data.Id))
            {
                return await Task.FromResult(false);
            }

            try
            {
                ConnectionString connectstring = await GetConnectionStringAsync();
                using (LiteDatabase db = new LiteDatabase(connectstring))
                {
                    ILiteCollection<D3DAppDriverData> backEndCollection = db.GetCollection<D3DAppDriverData>("D3DAppDriverData");

                    D3DAppDriverData checkAppPresentInBackEnd = backEndCollection.Find(x => x.Id == data.Id).FirstOrDefault();
                    if (checkAppPresentInBackEnd == null || string.IsNullOrEmpty(checkAppPresentInBackEnd.Id))
                    {
                        // The caller's own object is inserted, keyed by its string Id.
                        backEndCollection.Insert(data);
                        return await Task.FromResult(true);
                    }

                    D3DAppDriverData newData = new D3DAppDriverData
                    {
                        Id = data.Id,
                        ProfileId = data.ProfileId,
                        Type = data.Type,
                        ByteData = data.ByteData,
                        LUIDHigh = data.LUIDHigh,
                        LUIDLow = data.LUIDLow
                    };

                    // Update finds the document by the Id the lookup just matched, so it replaces
                    // that record with all six fields from the input.
                    backEndCollection.Update(newData);
                    backEndCollection.EnsureIndex(x => x.Id);
                }
                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("D3DDataSaveAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            return await Task.FromResult(false);
        }


        /// <summary>
        /// This function updates the values to the Backend db for GPU Affinity.
        /// </summary>
        /// <param name="data">Value needed to update to backend DB</param>
        /// <returns></returns>
        public async Task<bool> D3DDataSaveAsync(D3DGlobalSettingData data)
        {
            // Only null is rejected, because the record is found by its LUID pair and not by Id,
            // so no Id check is made.
            if (data == null)
            {
                return await Task.FromResult(false);
            }

            try
            {
                ConnectionString connectstring = await GetConnectionStringAsync();
                using (LiteDatabase db = new LiteDatabase(connectstring))
                {
                    ILiteCollection<D3DGlobalSettingData> backEndCollection = db.GetCollection<D3DGlobalSettingData>("D3DGlobalSettingData");

                    // A LUID is stored as a high part and a low part, and both must equal the
                    // input's parts for a match. If the pair is stored more than once, the first
                    // document found is used.
                    D3DGlobalSettingData checkAppPresentInBackEnd = backEndCollection.Find(x => x.LUIDHigh == data.LUIDHigh && x.LUIDLow == data.LUIDLow).FirstOrDefault();
                    if (checkAppPresentInBackEnd == null)
                    {
                        // Inserts the caller's object, so its Id decides the new document's key.
                        backEndCollection.Insert(data);
                        return await Task.FromResult(true);
                    }

                    // The stored Id is carried over because the input's Id need not match the
                    // document found by LUID, and Update replaces by Id. For example, an input
                    // with Id 0 and LUID (1, 5), where record 7 is stored at (1, 5), updates
                    // document 7.
                    D3DGlobalSettingData newData = new D3DGlobalSettingData
                    {
                        Id = checkAppPresentInBackEnd.Id,
                        ByteData = data.ByteData,
                        LUIDHigh = data.LUIDHigh,
                        LUIDLow = data.LUIDLow
                    };

                    backEndCollection.Update(newData);
                    backEndCollection.EnsureIndex(x => x.ByteData);
                }

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("D3DDataSaveAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            return await Task.FromResult(false);
        }

        /// <summary>
        /// This function updates the values to the Backend db for Color.
        /// </summary>
        /// <param name="data">Value needed to update to backend DB</param>
        /// <returns></returns>
        public async Task<bool> DisplayColorDataHSYSaveAsync(DisplayColorTable data)
        {
            // A DisplayId of zero or below is refused, and the same bound defines a found record
            // in DisplayDataRetrievalAsync.
            if (data == null || data.DisplayId <= 0)
            {
                return await Task.FromResult(false);
            }

            try
            {
                ConnectionString connectstring = await GetConnectionStringAsync();
                using (LiteDatabase db = new LiteDatabase(connectstring))
                {
                    ILiteCollection<DisplayColorTable> backEndCollection = db.GetCollection<DisplayColorTable>("DisplayColorTable");

                    // A record is identified by the pair DisplayId and SubType, so each subtype of
                    // a display is kept as its own row.
                    DisplayColorTable checkDisplayPresentInBackEnd = backEndCollection.FindOne(x => x.DisplayId == data.DisplayId && x.SubType == data.SubType);
                    // When no row is found, or the found row has an Id of zero or below, the
                    // caller's object is inserted whole.
                    if (checkDisplayPresentInBackEnd == null || checkDisplayPresentInBackEnd.Id <=0)
                    {
                        backEndCollection.Insert(data);
                        return await Task.FromResult(true);
                    }
                    // Only Value is changed, and it is changed on the stored document itself, so
                    // its Id and every other stored field are kept, unlike in the D3D overloads,
                    // which build a new object.
                    checkDisplayPresentInBackEnd.Value = data.Value;
                    backEndCollection.Update(checkDisplayPresentInBackEnd);
                    backEndCollection.EnsureIndex(x => x.DisplayId);
                }

                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("D3DDataSaveAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            return await Task.FromResult(false);
        }


        /// <summary>
        /// Saves the DxDB GPU Affinity response from the Kernel Mode Driver, for each Application/Game, 
        /// to the database.
        /// </summary>
        /// <param name="data">Value needed to update to backend DB</param>
        /// <returns></returns>
        public async Task<bool> DxDBGPUAffinityDataSave(DxDBAffinityData data)
        {
            // GameName is the lookup field, so it must be present; Id plays no part in finding the
            // record.
            if (data == null || string.IsNullOrEmpty(data.GameName))
            {
                return await Task.FromResult(false);
            }
            try
            {
                ConnectionString connectstring = await GetConnectionStringAsync();
                using (LiteDatabase db = new LiteDatabase(connectstring))
                {
                    ILiteCollection<DxDBAffinityData> backEndCollection =
                        db.GetCollection<DxDBAffinityData>("DxDBAffinityData");

                    DxDBAffinityData checkAppPresentInBackEnd =
                        backEndCollection.Find(x => x.GameName == data.GameName).FirstOrDefault();
                    if (checkAppPresentInBackEnd == null || string.IsNullOrEmpty(checkAppPresentInBackEnd.GameName))
                    {
                        backEndCollection.Insert(data);
                        return await Task.FromResult(true);
                    }

                    // Id is copied from the stored record, because Update matches by Id and
                    // replaces that document.
                    DxDBAffinityData newData = new DxDBAffinityData
                    {
                        Id = checkAppPresentInBackEnd.Id,
                        GameName = data.GameName,
                        DxDBOverriden = data.DxDBOverriden,
                        GPUChosen = data.GPUChosen
                    };

                    backEndCollection.Update(newData);
                    // The index on GameName serves the Find on that field here and in
                    // DxDBAffinityDataRetrievalAsync.
                    backEndCollection.EnsureIndex(x => x.GameName);
                }
                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("DxDBGPUAffinityDataSave. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }
            return await Task.FromResult(false);
        }

        /// <summary>
        /// Saves the DxDB GPU Affinity response from the Kernel Mode Driver, for each Application/Game, 
        /// to the database.
        /// </summary>
        /// <param name="data">Value needed to update to backend DB</param>
        /// <returns></returns>
        public async Task<bool> DxDBGPUAffinityDataSave(DXDBGPUAffinity data)
        {
            // Same pattern as the DxDBAffinityData overload, but keyed by Name and storing a
            // single Value.
            if (data == null || string.IsNullOrEmpty(data.Name))
            {
                return await Task.FromResult(false);
            }
            try
            {
                ConnectionString connectstring = await GetConnectionStringAsync();
                using (LiteDatabase db = new LiteDatabase(connectstring))
                {
                    ILiteCollection<DXDBGPUAffinity> backEndCollection =
                        db.GetCollection<DXDBGPUAffinity>("DXDBGPUAffinity");

                    DXDBGPUAffinity checkAppPresentInBackEnd =
                        backEndCollection.Find(x => x.Name == data.Name).FirstOrDefault();
                    if (checkAppPresentInBackEnd == null || string.IsNullOrEmpty(checkAppPresentInBackEnd.Name))
                    {
                        backEndCollection.Insert(data);
                        return await Task.FromResult(true);
                    }

                    // Id is copied here as well, for the same reason as in the DxDBAffinityData
                    // overload.
                    DXDBGPUAffinity newData = new DXDBGPUAffinity
                    {
                        Id = checkAppPresentInBackEnd.Id,
                        Name = data.Name,
                        Value = data.Value
                    };

                    backEndCollection.Update(newData);
                    // The index on Name serves the Find on that field here and in the
                    // DXDBGPUAffinity overload of DxDBAffinityDataRetrievalAsync.
                    backEndCollection.EnsureIndex(x => x.Name);
                }
                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("DxDBGPUAffinityDataSave. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }
            return await Task.FromResult(false);
        }

        /// <summary>
        /// Deserializes profileTableStr to a ProgramProfileTable and upserts it into the
        /// ProgramProfileTable collection of the second database. The whole cycle runs 1000 times
        /// and the per-phase averages are logged, and the returned flag reflects only the last
        /// pass.
        /// </summary>
        public async Task<bool> SaveProfileTableAsync(string profileTableStr)
        {
            // Holds one row per pass and one column per phase: 0 is deserialize, 1 is connection
            // string plus open, 2 is collection plus upsert, and 3 is close. A pass that throws
            // keeps 0.0 in the columns it did not reach, and that row still counts in the
            // averages.
            double[,] avg_times = new double[1000, 4];
            bool ret = true;
            ProgramProfileTable profileTable;
            for (int i = 0; i < 1000; i++)
            {
                int iteration = i;
                DateTime before = DateTime.Now;
                var act = DateTime.Now;
                double delta_ms = 0.0f;
                profileTable = JsonConvert.DeserializeObject<ProgramProfileTable>(profileTableStr);
                if (profileTable == null)
                {
                    // Thrown outside the try, so it is not logged here and ends the method for the
                    // caller. The JSON text null is one input that reaches it.
                    throw new ArgumentNullException(paramName: nameof(profileTable));
                }
                // Each pass deserializes a fresh copy from the same string, so all 1000 upserts
                // target the same document key, the input's Id.
                act = DateTime.Now;
                // DateTime ticks are 100 ns, so ticks times 100 gives nanoseconds and the two
                // divisions by 1000 give milliseconds. For example, 25,000 ticks become 2,500,000
                // ns, then 2.5 ms.
                delta_ms = (act.Ticks - before.Ticks)*100.0 / 1000.0/1000.0;
                // Moving before forward makes each column the time since the previous mark, not
                // since the start of the pass.
                before = act;
                avg_times[iteration, 0] = delta_ms;
                try
                {
                    // The connection string is fetched through the DataAccessManager singleton's
                    // BackendDatabase rather than this instance. Its fetch time counts in column 1
                    // together with opening the database.
                    ConnectionString connectstring = await DataAccessManager.Instance.BackendDatabase.GetNGCCConnectionStringAsync();
                    using (LiteDatabase db = new LiteDatabase(connectstring))
                    {
                        act = DateTime.Now;
                        delta_ms = (act.Ticks - before.Ticks)*100.0 / 1000.0/1000.0;
                        before = act;
                        avg_times[iteration, 1] = delta_ms;
                        ILiteCollection<ProgramProfileTable> backEndCollection = db.GetCollection<ProgramProfileTable>("ProgramProfileTable");

                        // LiteDB's Upsert returns true when it inserted and false when it replaced
                        // a document with the same key. Once the document exists, each further
                        // pass therefore sets ret to false.
                        ret = backEndCollection.Upsert(profileTable);
                        act = DateTime.Now;
                        delta_ms = (act.Ticks - before.Ticks)*100.0 / 1000.0/1000.0;
                        before = act;
                        avg_times[iteration, 2] = delta_ms;
                    }
                    // Taken after the using block, so column 3 measures disposing the database.
                    act = DateTime.Now;
                    delta_ms = (act.Ticks - before.Ticks)*100.0 / 1000.0/1000.0;
                    before = act;
                    avg_times[iteration, 3] = delta_ms;
                }
                catch (Exception e)
                {
                    LoggingServices.Instance.WriteLine<DataAccessService>("SaveProfileTableAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
                    // A failed pass sets ret to false, but a later successful pass overwrites it.
                    ret = false;
                }
                // Writes one warning-level line per pass, so a call logs 1000 of these plus the
                // four averages.
                LoggingServices.Instance.WriteLine<DataAccessService>("SaveProfileTableAsync. Save Iter:" + iteration.ToString(), LogLevel.Warning);
            }
            // Sums each column over all 1000 rows and then divides by 1000, so failed passes add
            // 0.0 and lower the averages.
            double[] avgs = new double[4];
            for (int j = 0; j < 1000; j++)
            {
                for (int k = 0; k < 4; k++)
                {
                    avgs[k] += avg_times[j, k];
                }
            }
            for (int j = 0; j < 4; j++)
            {
                avgs[j] /= 1000.0;
            }

            LoggingServices.Instance.WriteLine<DataAccessService>("SaveProfileTableAsync. Avg WDeserialize took:" + avgs[0].ToString() + "ms.", LogLevel.Warning);
            LoggingServices.Instance.WriteLine<DataAccessService>("SaveProfileTableAsync. Avg Wopen took:" + avgs[1].ToString() + "ms.", LogLevel.Warning);
            LoggingServices.Instance.WriteLine<DataAccessService>("SaveProfileTableAsync. Avg Write took:" + avgs[2].ToString() + "ms.", LogLevel.Warning);
            LoggingServices.Instance.WriteLine<DataAccessService>("SaveProfileTableAsync. Avg Wclose took:" + avgs[3].ToString() + "ms.", LogLevel.Warning);
            return ret;
        }

        #endregion

        #region Retrieve from back end db

        /// <summary>
        /// This function saves the system information to the backend db if it is not present yet.
        /// </summary>
        /// <param name="data">System information to save</param>
        public async Task<bool> SystemInfoSaveAsync(SystemData data)
        {
            // Only null is rejected; a null Name is still searched for as a value.
            if (data == null)
            {
                return await Task.FromResult(false);
            }

            try
            {
                ConnectionString connectstring = await GetConnectionStringAsync();
                using (LiteDatabase db = new LiteDatabase(connectstring))
                {
                    ILiteCollection<SystemData> backEndCollection = db.GetCollection<SystemData>("SystemData");
                    SystemData checkAppPresentInBackEnd = backEndCollection.Find(x => x.Name == data.Name).FirstOrDefault();
                    // Insert-only: an existing record with this Name is left unchanged and the
                    // call still returns true, so a later save with new data for the same Name has
                    // no effect.
                    if (checkAppPresentInBackEnd == null)
                    {
                        backEndCollection.Insert(data);
                    }
                }
                return await Task.FromResult(true);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("SystemInfoSaveAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            return await Task.FromResult(false);
        }

        /// <summary>
        /// This function tries to retrieve the current value in the Backend db to check if 
        /// the driver value was modified and if that has been changed by the user.
        /// </summary>
        /// <param name="data">Value being modified(driver input)</param>
        /// <returns></returns>
        public async Task<bool> D3DDataRetrievalAsync(D3DData data)
        {
            try
            {
                ConnectionString connectstring = await GetConnectionStringAsync();
                using (LiteDatabase db = new LiteDatabase(connectstring))
                {
                    ILiteCollection<D3DData> backEndCollection = db.GetCollection<D3DData>("D3DData");
                    // Looks up by the Data value rather than by Id, so the result is true only if
                    // some stored record holds exactly this value and its Id is positive.
                    D3DData retrievedData = backEndCollection.FindOne(x => x.Data == data.Data);
                    if (retrievedData != null && retrievedData.Id > 0)
                    {
                        return await Task.FromResult(true);
                    }
                    // Not found and a caught exception both give false, so callers cannot tell
                    // them apart.
                    return await Task.FromResult(false);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("D3DDataRetrievalAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            return await Task.FromResult(false);
        }


        /// <summary>
        /// This function tries to retrieve the current value in the Backend db to check if
        /// the driver value was modified and if that has been changed by the user.
        /// </summary>
        /// <param name="data">Value being modified(driver input)</param>
        /// <returns></returns>
        public async Task<D3DAppDriverReturnData> D3DDataRetrievalAsync(D3DAppDriverData data)
        {
            // Created before the try, so after an exception it is returned with neither field set
            // by this method.
            D3DAppDriverReturnData returnData = new D3DAppDriverReturnData();
            // The one-element array stands in for missing data, so ByteData is set even when
            // DataPresent is false.
            var emptyByte = new byte[1];
            try
            {
                ConnectionString connectstring = await GetConnectionStringAsync();
                using (LiteDatabase db = new LiteDatabase(connectstring))
                {
                    ILiteCollection<D3DAppDriverData> backEndCollection = db.GetCollection<D3DAppDriverData>("D3DAppDriverData");

                    // Matched by the string Id key, the same key the D3DAppDriverData overload of
                    // D3DDataSaveAsync writes under.
                    D3DAppDriverData checkAppPresentInBackEnd = backEndCollection.Find(x => x.Id == data.Id).FirstOrDefault();
                    if (checkAppPresentInBackEnd != null && !string.IsNullOrEmpty(checkAppPresentInBackEnd.Id))
                    {
                        returnData.ByteData = checkAppPresentInBackEnd.ByteData;
                        returnData.DataPresent = true;
                    }
                    else
                    {
                        returnData.ByteData = emptyByte;
                        returnData.DataPresent = false;
                    }

                    return await Task.FromResult(returnData);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("D3DDataRetrievalAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            return await Task.FromResult(returnData);
        }

        /// <summary>
        /// Returns the stored ByteData for one adapter LUID, with DataPresent telling whether a
        /// record was found. A missing record yields a one-element byte array and false, and an
        /// exception yields the object as constructed.
        /// </summary>
        public async Task<D3DGlobalAppDriverReturnData> D3DGlobalDataRetrievalAsync(LUID luid)
        {
            D3DGlobalAppDriverReturnData returnData = new D3DGlobalAppDriverReturnData();
            var emptyByte = new byte[1];

            try
            {
                ConnectionString connectstring = await GetConnectionStringAsync();

                using (LiteDatabase db = new LiteDatabase(connectstring))
                {
                    ILiteCollection<D3DGlobalSettingData> backEndCollection = db.GetCollection<D3DGlobalSettingData>("D3DGlobalSettingData");

                    // Low and high parts are compared against the fields written by the
                    // D3DGlobalSettingData save, so both halves must match.
                    D3DGlobalSettingData checkAppPresentInBackEnd = backEndCollection.Find(x => x.LUIDLow == luid.LowPart && x.LUIDHigh == luid.HighPart).FirstOrDefault();
                    if (checkAppPresentInBackEnd != null)
                    {
                        returnData.ByteData = checkAppPresentInBackEnd.ByteData;
                        returnData.DataPresent = true;
                    }
                    else
                    {
                        returnData.ByteData = emptyByte;
                        returnData.DataPresent = false;
                    }
                    return await Task.FromResult(returnData);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("D3DGlobalDataRetrievalAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }

            return await Task.FromResult(returnData);
        }

        /// <summary>
        /// Returns the stored row for data's DisplayId and SubType. It returns null when no row is
        /// found, when the row's DisplayId is not positive, or when an exception occurs.
        /// </summary>
        public async Task<DisplayColorTable> DisplayDataRetrievalAsync(DisplayColorTable data)
        {
            try
            {
                ConnectionString connectstring = await GetConnectionStringAsync();
                using (LiteDatabase db = new LiteDatabase(connectstring))
                {
                    ILiteCollection<DisplayColorTable> backEndCollection = db.GetCollection<DisplayColorTable>("DisplayColorTable");

                    DisplayColorTable checkAppPresentInBackEnd = backEndCollection.Find(x => x.DisplayId == data.DisplayId && x.SubType == data.SubType).FirstOrDefault();
                    if (checkAppPresentInBackEnd != null && checkAppPresentInBackEnd.DisplayId > 0)
                    {
                        return await Task.FromResult(checkAppPresentInBackEnd);
                    }
                    else
                    {
                        return  null;
                    }
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("DisplayDataRetrievalAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }
            return  null;
        }

        /// <summary>
        /// This function retrieves the DxDB GPU Affinity response from the from the database, for each Application/Game, 
        /// stored in the backend DB
        /// </summary>
        /// <param name="data">DxDB GPU affinity App information</param>
        /// <returns></returns>
        public async Task<DxDBAffinityData> DxDBAffinityDataRetrievalAsync(DxDBAffinityData data)
        {
            // Created before the try, so an exception returns it as constructed, without the -1 Id
            // that marks a missing record below.
            DxDBAffinityData returnData = new DxDBAffinityData();
            try
            {
                ConnectionString connectstring = await GetConnectionStringAsync();
                    using (LiteDatabase db = new LiteDatabase(connectstring))
                    {
                        ILiteCollection<DxDBAffinityData> backEndCollection =
                            db.GetCollection<DxDBAffinityData>("DxDBAffinityData");

                        DxDBAffinityData checkAppPresentInBackEnd =
                            backEndCollection.Find(x => x.GameName == data.GameName).FirstOrDefault();
                        if (checkAppPresentInBackEnd != null && !string.IsNullOrEmpty(checkAppPresentInBackEnd.GameName))
                        {
                            // The fields are copied one by one, so the caller receives returnData
                            // instead of the deserialized stored object.
                            returnData.Id = checkAppPresentInBackEnd.Id;
                            returnData.GameName = checkAppPresentInBackEnd.GameName;
                            returnData.DxDBOverriden = checkAppPresentInBackEnd.DxDBOverriden;
                            returnData.GPUChosen = checkAppPresentInBackEnd.GPUChosen;
                        }
                        else
                        {
                            // -1 marks not found; GameName and the other fields are left unset.
                            returnData.Id = -1;
                        }

                        return await Task.FromResult(returnData);
                    }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("DxDBAffinityDataRetrievalAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }
            return await Task.FromResult(returnData);
        }

        /// <summary>
        /// This function retrieves the DxDB GPU Affinity response from the from the database, for each Application/Game, 
        /// stored in the backend DB
        /// </summary>
        /// <param name="data">DxDB GPU affinity App information</param>
        /// <returns></returns>
        public async Task<DXDBGPUAffinity> DxDBAffinityDataRetrievalAsync(DXDBGPUAffinity data)
        {
            // Same contract as the DxDBAffinityData overload, except that Name is not copied back
            // and a missing record also sets Value to an empty string.
            DXDBGPUAffinity returnData = new DXDBGPUAffinity();
            try
            {
                ConnectionString connectstring = await GetConnectionStringAsync();
                using (LiteDatabase db = new LiteDatabase(connectstring))
                {
                    ILiteCollection<DXDBGPUAffinity> backEndCollection =
                        db.GetCollection<DXDBGPUAffinity>("DXDBGPUAffinity");

                    DXDBGPUAffinity checkAppPresentInBackEnd =
                        backEndCollection.Find(x => x.Name == data.Name).FirstOrDefault();
                    if (checkAppPresentInBackEnd != null && !string.IsNullOrEmpty(checkAppPresentInBackEnd.Name))
                    {
                        returnData.Id = checkAppPresentInBackEnd.Id;
                        returnData.Value = checkAppPresentInBackEnd.Value;
                    }
                    else
                    {
                        returnData.Id = -1;
                        returnData.Value = string.Empty;
                    }

                    return await Task.FromResult(returnData);
                }
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<DataAccessService>("DxDBAffinityDataRetrievalAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
            }
            return await Task.FromResult(returnData);
        }

        /// <summary>
        /// Reads the profile with this Id from the second database and returns it as JSON,
        /// repeating the open, read, close and serialize cycle 1000 times and logging per-phase
        /// averages. When no record has this Id, or the stored Id is not positive, the JSON of an
        /// empty ProgramProfileTable is returned unless an earlier pass found one.
        /// </summary>
        public async Task<string> GetProfileTableAsync(int ProfileId)
        {
            // Columns: 0 is connection string plus open, 1 is lookup, 2 is close, and 3 is
            // serialize.
            double[,] avg_times = new double[1000, 4];
            var returnProfile = new ProgramProfileTable();
            var returnProfileStr = String.Empty;
            for (int i = 0; i < 1000; i++)
            {
                int iteration = i;
                DateTime before = DateTime.Now;
                var act = DateTime.Now;
                double delta_ms = 0.0f;
                try
                {
                    ConnectionString connectstring = await DataAccessManager.Instance.BackendDatabase.GetNGCCConnectionStringAsync();
                    using (LiteDatabase db = new LiteDatabase(connectstring))
                    {
                        act = DateTime.Now;
                        delta_ms = (act.Ticks - before.Ticks)*100.0 / 1000.0/1000.0;
                        before = act;
                        avg_times[iteration, 0] = delta_ms;

                        ILiteCollection<ProgramProfileTable> backEndCollection = db.GetCollection<ProgramProfileTable>("ProgramProfileTable");

                        // FindOne on Id uses the document key, and a stored profile counts only if
                        // its Id is positive.
                        ProgramProfileTable checkProfilePresentInBackEnd = backEndCollection.FindOne(x => x.Id == ProfileId);
                        if (checkProfilePresentInBackEnd != null && checkProfilePresentInBackEnd.Id > 0)
                        {
                            returnProfile = checkProfilePresentInBackEnd;
                            act = DateTime.Now;
                            delta_ms = (act.Ticks - before.Ticks)*100.0 / 1000.0/1000.0;
                            before = act;
                            // Column 1 is written only when a record is found. Otherwise it stays
                            // 0.0, and because before is not moved, the lookup time lands in
                            // column 2.
                            avg_times[iteration, 1] = delta_ms;
                        }
                        else
                        {
                            LoggingServices.Instance.WriteLine<ProgramProfileTable>("GetProfileTableAsync. Record not found", LogLevel.Warning);
                        }
                    }
                    // Measured after the using block, so column 2 includes disposing the database.
                    act = DateTime.Now;
                    delta_ms = (act.Ticks - before.Ticks)*100.0 / 1000.0/1000.0;
                    before = act;
                    avg_times[iteration, 2] = delta_ms;
                }
                catch (Exception e)
                {
                    LoggingServices.Instance.WriteLine<ProgramProfileTable>("GetProfileTableAsync. Exception:" + e.Message + e.InnerException?.ToString(), LogLevel.Error);
                }

                // Serializing runs even after an exception, so a failed pass still yields the JSON
                // of whatever returnProfile held.
                returnProfileStr = JsonConvert.SerializeObject(returnProfile);
                act = DateTime.Now;
                delta_ms = (act.Ticks - before.Ticks)*100.0 / 1000.0/1000.0;
                // before is not moved here, which has no effect because the next pass resets it.
                avg_times[iteration, 3] = delta_ms;
                LoggingServices.Instance.WriteLine<DataAccessService>("SaveProfileTableAsync. Read Iter:" + iteration.ToString(), LogLevel.Warning);
            }
            
            double[] avgs = new double[4];
            // Every column is divided by 1000 regardless of how many passes reached that mark.
            for (int j = 0; j < 1000; j++)
            {
                for (int k = 0; k < 4; k++)
                {
                    avgs[k] += avg_times[j, k];
                }
            }
            for (int j = 0; j < 4; j++)
            {
                avgs[j] /= 1000.0;
            }

            LoggingServices.Instance.WriteLine<DataAccessService>("SaveProfileTableAsync. Avg ROpen took:" + avgs[0].ToString() + "ms.", LogLevel.Warning);
            LoggingServices.Instance.WriteLine<DataAccessService>("SaveProfileTableAsync. Avg Read took:" + avgs[1].ToString() + "ms.", LogLevel.Warning);
            LoggingServices.Instance.WriteLine<DataAccessService>("SaveProfileTableAsync. Avg RClose took:" + avgs[2].ToString() + "ms.", LogLevel.Warning);
            LoggingServices.Instance.WriteLine<DataAccessService>("SaveProfileTableAsync. Avg RSerialize took:" + avgs[3].ToString() + "ms.", LogLevel.Warning);
            // Only the string from the final pass is returned.
            return returnProfileStr;
        }

        #endregion
    }
}

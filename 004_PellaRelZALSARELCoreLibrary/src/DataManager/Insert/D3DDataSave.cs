/*
 * Upserts three kinds of D3D records, one overload per record type, each into its own LiteDB
 * collection. Each overload first rejects input without a usable key. It then opens the database
 * from the base-class connection string for that call only and looks the record up by its key.
 * When the record is absent it inserts it; otherwise it replaces it with a fresh object that
 * carries only selected fields. Only the replace path calls EnsureIndex, so an index first appears
 * after a record is saved a second time. Failures are logged and reported as false, while both
 * insert and update report true.
 */
using LiteDB;
using PellaRel.ZALSAREL.CoreLibrary.Constants;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.DataManager.Insert
{
    public class D3DDataSave : DataAccess
    {
        public async static Task<bool> D3DDataSaveAsync(D3DData data)
        {
            // Numeric keys must be positive, so an Id of 0 or less is refused before any database
            // work.
            if (data == null || data.Id <= 0)
            {
                return await Task.FromResult(false);
            }

            try
            {
                var connectionString = await GetConnectionString();

                using (var db = new LiteDatabase(connectionString))
                {
                    var col = db.GetCollection<D3DData>(LiteDBConstants.D3DData);

                    var val = col.FindOne(x => x.Id == data.Id);

                    // The query already matched data.Id, which is positive, so in practice only a
                    // null result leads to the insert.
                    if (val == null || val.Id <= 0)
                    {
                        var objD3DData = col.Insert(data);
                        return await Task.FromResult(true);
                    }

                    // The replacement holds just Id and Data. The result of Update is ignored, so
                    // true is returned even if no document was changed.
                    D3DData D3DDataObj = new D3DData() { Id = data.Id, Data = data.Data };
                    var update = col.Update(D3DDataObj);

                    //add index on Data
                    col.EnsureIndex(x => x.Data);
                    return await Task.FromResult(true);
                }

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<D3DDataSave>("D3DDataSaveAsync. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
                return await Task.FromResult(false);
            }

        }

        public async static Task<bool> D3DDataSaveAsync(D3DAppDriverData data)
        {
            // This overload keys on a non-empty string Id, the same key that D3DDataDelete removes
            // by.
            if (data == null || string.IsNullOrEmpty(data.Id))
            {
                return await Task.FromResult(false);
            }

            try
            {
                var connectionString = await GetConnectionString();

                using (var db = new LiteDatabase(connectionString))
                {
                    var col = db.GetCollection<D3DAppDriverData>(LiteDBConstants.D3DAppDriverData);

                    var val = col.Find(x => x.Id== data.Id).FirstOrDefault();

                    if (val == null || string.IsNullOrEmpty(val.Id))
                    {
                        var objD3DData = col.Insert(data);
                        return await Task.FromResult(true);
                    }

                    // Only ByteData and Id are copied into the replacement document.
                    D3DAppDriverData D3DData = new D3DAppDriverData() { ByteData = data.ByteData, Id=data.Id };
                    var update = col.Update(D3DData);

                    //add index on Id
                    col.EnsureIndex(x => x.Id);
                    return await Task.FromResult(true);
                }

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<D3DDataSave>("D3DDataSaveAsync. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
                return await Task.FromResult(false);
            }

        }

        /// <summary>
        /// Global settings get no key check beyond null, because they are matched on the pair
        /// LUIDHigh and LUIDLow rather than on an Id.
        /// </summary>
        public async static Task<bool> D3DDataSaveAsync(D3DGlobalSettingData data)
        {
            if (data == null)
            {
                return await Task.FromResult(false);
            }

            try
            {
                var connectionString = await GetConnectionString();

                using (var db = new LiteDatabase(connectionString))
                {
                    var col = db.GetCollection<D3DGlobalSettingData>(LiteDBConstants.D3DGlobalSettingData);

                    // Both parts must match, so records that differ only in the high or the low
                    // part are stored separately.
                    var val = col.Find(x => x.LUIDHigh == data.LUIDHigh && x.LUIDLow == data.LUIDLow).FirstOrDefault();

                    if (val == null)
                    {
                        var objD3DData = col.Insert(data);
                        return await Task.FromResult(true);
                    }

                    D3DGlobalSettingData D3DData = new D3DGlobalSettingData() { ByteData = data.ByteData, LUIDHigh = data.LUIDHigh, LUIDLow = data.LUIDLow };
                    var update = col.Update(D3DData);

                    //add index on ByteData
                    col.EnsureIndex(x => x.ByteData);
                    return await Task.FromResult(true);
                }

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<D3DDataSave>("D3DDataSaveAsync. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
                return await Task.FromResult(false);
            }

        }
    }

}

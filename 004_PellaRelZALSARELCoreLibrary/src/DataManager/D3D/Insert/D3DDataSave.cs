/*
 * Stores the two D3D record kinds in LiteDB collections named after their types, inserting when no
 * record with the same key exists and otherwise replacing the stored one. Each overload opens the
 * database from the connection string DataAccess provides, does one lookup by key, then inserts or
 * updates within that single connection. Both return false rather than throwing, either for an
 * invalid key up front or after logging an exception.
 */
using LiteDB;
using PellaRel.ZALSAREL.CoreLibrary.DataManager;
using PellaRel.ZALSAREL.CoreLibrary.DataManager.D3D.Model;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.DataManager.D3D.Insert
{
    public class D3DDataSave : DataAccess
    {
        public static async Task<bool> D3DDataSaveAsync(D3DData data)
        {
            // An Id of zero or below counts as unset, so the record is refused before any database
            // work.
            if (data == null || data.Id <= 0)
                return await Task.FromResult(false);

            try
            {
                var connectionUrl = await GetConnectionString();
                using (var db = new LiteDatabase(connectionUrl))
                {
                    var D3DDataCollection = db.GetCollection<D3DData>("D3DData");

                    var D3DData = D3DDataCollection.FindOne(x => x.Id == data.Id);

                    // A hit whose Id is zero or below is treated like no hit, so the record is
                    // inserted.
                    if (D3DData == null || D3DData.Id <= 0)
                    {
                        D3DDataCollection.Insert(data);
                        return await Task.FromResult(true);
                    }

                    // The update copies only Id and Data into a fresh object, and LiteDB matches
                    // it to the stored document by Id.
                    var d3DData = new D3DData()
                    {
                        Id = data.Id,
                        Data = data.Data,
                    };

                    D3DDataCollection.Update(d3DData);

                    // The index on Data is ensured only when an existing record was updated, not
                    // when one is inserted.
                    D3DDataCollection.EnsureIndex(x => x.Data);

                    return await Task.FromResult(true);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<D3DDataSave>("D3DDataSaveAsync. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return await Task.FromResult(false);
            }
        }

        public static async Task<bool> D3DDataSaveAsync(D3DGameDriverData data)
        {
            if (data == null || string.IsNullOrEmpty(data.Id))
                return await Task.FromResult(false);

            try
            {
                var connectionUrl = await GetConnectionString();
                using (var db = new LiteDatabase(connectionUrl))
                {
                    var D3DGameDriverData = db.GetCollection<D3DGameDriverData>("D3DGameDriverData");

                    // Find with skip 0 and limit int.MaxValue, followed by FirstOrDefault, yields
                    // the first match or null.
                    var D3DData = D3DGameDriverData.Find((x => x.Id == data.Id), 0, int.MaxValue).FirstOrDefault();

                    if (D3DData == null || string.IsNullOrEmpty(D3DData.Id))
                    {
                        D3DGameDriverData.Insert(data);
                        return await Task.FromResult(true);
                    }

                    var dtorUpdate = new D3DGameDriverData()
                    {
                        ByteData = data.ByteData,
                        Id = data.Id,
                    };

                    D3DGameDriverData.Update(dtorUpdate);

                    // Here the index is on Id, and as above it is ensured only on the update path.
                    D3DGameDriverData.EnsureIndex(x => x.Id);

                    return await Task.FromResult(true);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<D3DDataSave>("D3DDataSaveAsync. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return await Task.FromResult(false);
            }
        }
    }
}

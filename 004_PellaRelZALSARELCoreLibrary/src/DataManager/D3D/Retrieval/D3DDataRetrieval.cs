/*
 * Reads the D3D records that D3DDataSave writes, from the same LiteDB collections. The first
 * overload only reports whether some record's Data equals the given Data. The second fetches the
 * stored bytes for a driver record by its string Id. Errors are logged and turned into the miss
 * result instead of being thrown.
 */
using LiteDB;
using PellaRel.ZALSAREL.CoreLibrary.DataManager;
using PellaRel.ZALSAREL.CoreLibrary.DataManager.D3D.Model;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.DataManager.D3D.Retrieval
{
    public class D3DDataRetrieval : DataAccess
    {
        public static async Task<bool> D3DDataRetrievalAsync(D3DData data)
        {
            try
            {
                var connectionUrl = await GetConnectionString();
                using (var db = new LiteDatabase(connectionUrl))
                {
                    var D3DDataCollection = db.GetCollection<D3DData>("D3DData");

                    // The lookup is by Data, not Id, so the Id on the argument is ignored, and a
                    // match whose Id is zero or below still reports false.
                    var d3DData = D3DDataCollection.FindOne(x => x.Data == data.Data);
                    return d3DData != null && d3DData.Id > 0 ? await Task.FromResult(true) : await Task.FromResult(false);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<D3DDataRetrieval>("D3DDataRetrievalAsync. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return await Task.FromResult(false);
            }
        }
        public static async Task<byte[]> D3DDataRetrievalAsync(D3DGameDriverData data)
        {
            // A one-byte array stands for a miss. It is returned both when no record matches and
            // after an exception, so callers get a non-null array on those paths.
            var emptyByte = new byte[1];
            try
            {
                var connectionUrl = await GetConnectionString();
                using (var db = new LiteDatabase(connectionUrl))
                {
                    var D3DDataCollection = db.GetCollection<D3DGameDriverData>("D3DGameDriverData");

                    var d3DData = D3DDataCollection.Find((x => x.Id == data.Id), 0, int.MaxValue).FirstOrDefault();
                    return d3DData != null && !string.IsNullOrEmpty(d3DData.Id) ? await Task.FromResult(d3DData.ByteData) : await Task.FromResult(emptyByte);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<D3DDataRetrieval>("D3DDataRetrievalAsync. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return await Task.FromResult(emptyByte);
            }
        }
    }
}

/*
 * Removes one D3DAppDriverData record, keyed by its string Id, from a LiteDB collection that is
 * opened for this call only. The result is false only for an empty name or a thrown exception. A
 * missing record is logged as an error but still reports true, so the result does not tell a
 * deletion from a no-op.
 */
using LiteDB;
using PellaRel.ZALSAREL.CoreLibrary.Constants;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.DataManager.Delete
{
    public class D3DDataDelete : DataAccess
    {
        public async static Task<bool> D3DDataDeleteAsync(string appName)
        {
            if (string.IsNullOrEmpty(appName))
            {
                return await Task.FromResult(false);
            }

            try
            {
                var connectionString = await GetConnectionString();

                using (var db = new LiteDatabase(connectionString))
                {
                    var col = db.GetCollection<D3DAppDriverData>(LiteDBConstants.D3DAppDriverData);

                    var val = col.Find(x => x.Id == appName).FirstOrDefault();

                    if (val != null && !string.IsNullOrEmpty(val.Id))
                    {
                        // The Boolean returned by Delete is not checked, so reaching this branch
                        // is reported as success.
                        var objD3DData = col.Delete(val.Id);
                        return await Task.FromResult(true);
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<D3DDataDelete>("D3DDataDeleteAsync. Record not found", LogLevel.Error);
                        return await Task.FromResult(true);
                    }                    
                }

            }
            catch (Exception ex)
            {
                // Exceptions from opening the database or querying it are caught here and turned
                // into false.
                LoggingServices.Instance.WriteLine<D3DDataDelete>("D3DDataDeleteAsync. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
                return await Task.FromResult(false);
            }
        }
    }
}

/*
 * Stores a SystemData record once per Name. The record is inserted only when no record with that
 * Name exists, and an existing one is never overwritten. The result is true whether or not
 * anything was written, and false only for null input or a thrown exception.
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
    public class SystemInfoSave : DataAccess
    {
        public async static Task<bool> SystemInfoSaveAsync(SystemData data)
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
                    var col = db.GetCollection<SystemData>(LiteDBConstants.SystemData);

                    // Name is the only field compared, and the other fields of a matching record
                    // are not examined.
                    var val = col.Find(x => x.Name == data.Name).FirstOrDefault();

                    if (val == null)
                    {
                        var obj = col.Insert(data);                        
                    }

                    return await Task.FromResult(true);
                }

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<SystemData>("SystemInfoSaveAsync. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error);
                return await Task.FromResult(false);
            }

        }
    }
}

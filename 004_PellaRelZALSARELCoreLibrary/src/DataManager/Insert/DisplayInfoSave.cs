/*
 * Saves a display color value: it inserts a new DisplayColorTable record, or it changes the Value
 * of the existing one for the same display and sub-type. Unlike the D3D saves, the stored record
 * is edited in place, so its Id and other fields survive the update.
 */
using LiteDB;
using PellaRel.ZALSAREL.CoreLibrary.Constants;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.DataManager.Insert
{
    public class DisplayInfoSave : DataAccess
    {
        public static async Task<bool> DisplayColorDataHSYSaveAsync(DisplayColorTable data)
        {
            // DisplayId must be positive, so 0 or less is refused without touching the database.
            if (data == null || data.DisplayId <= 0)
            {
                return await Task.FromResult(false);
            }

            try
            {
                var connectionString = await GetConnectionString();

                using (var db = new LiteDatabase(connectionString))
                {
                    var col = db.GetCollection<DisplayColorTable>(LiteDBConstants.DisplayColorTable);

                    // A record is identified by the pair DisplayId and SubType, so one display can
                    // hold one value per sub-type.
                    var val = col.FindOne(x => x.DisplayId == data.DisplayId && x.SubType == data.SubType);

                    if (val == null || val.Id <= 0)
                    {
                        var objD3DData = col.Insert(data);
                        return await Task.FromResult(true);
                    }

                    val.Value = data.Value;
                                        
                    var update = col.Update(val);

                    //add index on DisplayId
                    col.EnsureIndex(x => x.DisplayId);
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

/*
 * Deletes the D3D geometry record keyed by an application name from the LiteDB collection
 * "D3DAppDriverData", opening the database on each call. Yields false for an empty name or any
 * exception, and true otherwise.
 */
using LiteDB;
using PellaRel.ZALSAREL.CoreLibrary.DataManager.D3D.Model;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.DataManager.D3D.Delete
{
    /// <summary>
    /// Delete the D3D geometry data based on the application name
    /// </summary>
    public class D3DDataDelete : DataAccess
    {
        /// <summary>
        /// delete the d3d geometry of application
        /// </summary>
        /// <param name="appName"></param>
        /// <returns></returns>
        public static async Task<bool> D3DDataDeleteAsync(string appName)
        {
            var result = false;
            // A null or empty name skips the database entirely and yields false.
            if (string.IsNullOrEmpty(appName))
            {
                return await Task.FromResult(result);
            }

            try
            {
                // The using block disposes the database on every exit, including the returns
                // inside it.
                using (LiteDatabase db = new LiteDatabase(await GetConnectionString()))
                {
                    var colls = db.GetCollection<D3DAppDriverData>("D3DAppDriverData");
                    var res = colls.Find(x => x.Id == appName).FirstOrDefault();
                    if (res != null && !string.IsNullOrEmpty(res.Id))
                    {
                        result = colls.Delete(res.Id);
                        return await Task.FromResult(true);
                    }
                    else
                    {
                        // A missing record is logged at error level but still reports true to the
                        // caller.
                        LoggingServices.Instance.WriteLine<D3DDataDelete>($"D3DDataDelete. Record not found", LogLevel.Error);
                        return await Task.FromResult(true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while opening the database or deleting is logged with its message
                // and inner exception, and reported as false.
                LoggingServices.Instance.WriteLine<D3DDataDelete>($"D3DDataDelete. Exception:{ex.Message + ex.InnerException?.ToString()}", LogLevel.Error);
                return await Task.FromResult(false);
            }
        }
    }
}

using System.Threading.Tasks;
using LiteDB;
using PellaRel.ZALSAREL.CoreLibrary.DataAccessService;

namespace PellaRel.ZALSAREL.CoreLibrary.DataManager
{
    /// <summary>
    /// Base of the older data-layer classes: they open the same database as the backend store,
    /// through the connection string that the store builds.
    /// </summary>
    public class DataAccess
    {
        /// <summary>
        /// The backend store's connection string (file, password and shared mode).
        /// </summary>
        protected static Task<ConnectionString> GetConnectionString()
        {
            return DataAccessManager.Instance.BackendDatabase.GetConnectionStringAsync();
        }
    }
}

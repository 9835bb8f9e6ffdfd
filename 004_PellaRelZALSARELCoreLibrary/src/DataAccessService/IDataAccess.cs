/*
 * Minimal contract that exposes only the asynchronous LiteDB connection-string lookup.
 */
using LiteDB;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.DataAccessService
{
    public interface IDataAccess
    {
        Task<ConnectionString> GetConnectionStringAsync();
    }
}

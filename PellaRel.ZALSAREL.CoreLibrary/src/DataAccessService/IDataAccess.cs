/*
 * Contract for anything that supplies a LiteDB connection string asynchronously.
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

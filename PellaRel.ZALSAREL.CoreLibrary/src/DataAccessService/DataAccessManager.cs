/*
 * Keeps one lazily created DataAccessManager, built on the first Instance read; its constructor
 * creates the DataAccessService that BackendDatabase returns on every later call.
 */
using PellaRel.ZALSAREL.CommunicationService;

namespace PellaRel.ZALSAREL.CoreLibrary.DataAccessService
{
    public class DataAccessManager
    {
        private static DataAccessManager _instance;
        private IDataAccessService _backendDatabase;

        private DataAccessManager()
        {
            _backendDatabase = new DataAccessService();
        }

        public static DataAccessManager Instance
        {
			get { return _instance ?? (_instance = new DataAccessManager()); }
        }

        public IDataAccessService BackendDatabase
        {

            get { return _backendDatabase; }
        }
    }
}

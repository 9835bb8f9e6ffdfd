// Stand-in for the outside datastore library TELVIRIX: only what DorriMex calls. The
// datastore is a cache file of "environment.storage.name=value" lines; each method takes the cache
// file path first and returns its status as an IntPtr.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TELVIRIX.CommonLib;
using TELVIRIX.Core.Common;

namespace TELVIRIX.CommonLib
{
    /// <summary>Datastore environment.</summary>
    public enum TELVIRIXEnvironment
    {
        TEST,
        LIVE
    }

    /// <summary>Where the datastore keeps its values.</summary>
    public enum TELVIRIXStorageLocation
    {
        LTA,
        SQL
    }
}

namespace TELVIRIX.Core.Common
{
    /// <summary>Environment and storage location a manager works on.</summary>
    public class TelvirixConfiguration
    {
        public TelvirixConfiguration(TELVIRIXEnvironment environment, string settings, TELVIRIXStorageLocation storageLocation)
        {
            Environment = environment;
            Settings = settings;
            StorageLocation = storageLocation;
        }

        public TELVIRIXEnvironment Environment { get; }
        public string Settings { get; }
        public TELVIRIXStorageLocation StorageLocation { get; }
    }
}

namespace TELVIRIX.Core.TELVIRIX
{
    /// <summary>Datastore methods, invoked by name with string arguments.</summary>
    public class TELVIRIXManager
    {
        private readonly TelvirixConfiguration _configuration;

        public TELVIRIXManager(TelvirixConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>Stores a number under a name in the cache file. Returns 0, or -1 when value is not a number.</summary>
        public IntPtr StoreValue(string cacheFile, string name, string value)
        {
            if (!int.TryParse(value, out int number)) return new IntPtr(-1);
            Dictionary<string, string> values = Read(cacheFile);
            values[Key(name)] = number.ToString();
            File.WriteAllLines(cacheFile, values.Select(v => v.Key + "=" + v.Value));
            return IntPtr.Zero;
        }

        /// <summary>Returns the number stored under a name in the cache file, or -1 when there is none.</summary>
        public IntPtr ReadValue(string cacheFile, string name)
        {
            return Read(cacheFile).TryGetValue(Key(name), out string value) ? new IntPtr(int.Parse(value)) : new IntPtr(-1);
        }

        private string Key(string name) => $"{_configuration.Environment}.{_configuration.StorageLocation}.{name}";

        private static Dictionary<string, string> Read(string cacheFile)
        {
            if (!File.Exists(cacheFile)) return new Dictionary<string, string>();
            return File.ReadAllLines(cacheFile).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
        }
    }
}

// Stand-in for the WinRT application data store (Windows.Storage.ApplicationData): the app's local
// folder is a folder on disk, under the user's local application data and named for the program.
using System;
using System.IO;
using System.Reflection;

namespace Windows.Storage
{
    /// <summary>
    /// The calling program's data folders.
    /// </summary>
    public sealed class ApplicationData
    {
        public static ApplicationData Current { get; } = new ApplicationData();

        /// <summary>
        /// &lt;LocalApplicationData&gt;/&lt;entry assembly name&gt;, created on first use.
        /// </summary>
        public StorageFolder LocalFolder { get; } = new StorageFolder(Directory.CreateDirectory(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            Assembly.GetEntryAssembly()?.GetName().Name ?? "Default")).FullName);
    }

    /// <summary>
    /// A folder on disk.
    /// </summary>
    public sealed class StorageFolder
    {
        public StorageFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}

// Stand-in for the WinRT application data store (Windows.Storage.ApplicationData): the app's local
// folder is a folder on disk, under the user's local application data and named for the program;
// a folder found by path can be deleted.
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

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

        /// <summary>
        /// The folder at an absolute path; a folder that does not exist fails the operation.
        /// </summary>
        public static Task<StorageFolder> GetFolderFromPathAsync(string path)
        {
            if (!Directory.Exists(path))
            {
                return Task.FromException<StorageFolder>(new DirectoryNotFoundException(path));
            }
            return Task.FromResult(new StorageFolder(System.IO.Path.GetFullPath(path)));
        }

        /// <summary>
        /// Deletes the folder with its contents.
        /// </summary>
        public Task DeleteAsync()
        {
            return Task.Run(() => Directory.Delete(Path, true));
        }
    }
}

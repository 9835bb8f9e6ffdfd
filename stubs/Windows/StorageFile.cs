// Stand-in for the WinRT file type (Windows.Storage.StorageFile): a file on disk found by its path,
// copied, moved and deleted through System.IO.
using System.IO;
using System.Threading.Tasks;

namespace Windows.Storage
{
    /// <summary>
    /// What a copy or move does when the target name is taken.
    /// </summary>
    public enum NameCollisionOption
    {
        FailIfExists,
        ReplaceExisting
    }

    /// <summary>
    /// A file on disk.
    /// </summary>
    public sealed class StorageFile
    {
        private StorageFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// The file at an absolute path; a file that does not exist fails the operation.
        /// </summary>
        public static Task<StorageFile> GetFileFromPathAsync(string path)
        {
            if (!File.Exists(path))
            {
                return Task.FromException<StorageFile>(new FileNotFoundException(path, path));
            }
            return Task.FromResult(new StorageFile(System.IO.Path.GetFullPath(path)));
        }

        /// <summary>
        /// Copies the file into a folder under a new name and returns the copy.
        /// </summary>
        public Task<StorageFile> CopyAsync(StorageFolder destinationFolder, string desiredNewName, NameCollisionOption option)
        {
            return Task.Run(() =>
            {
                string target = System.IO.Path.Combine(destinationFolder.Path, desiredNewName);
                File.Copy(Path, target, option == NameCollisionOption.ReplaceExisting);
                return new StorageFile(target);
            });
        }

        /// <summary>
        /// Moves the file into a folder under a new name.
        /// </summary>
        public Task MoveAsync(StorageFolder destinationFolder, string desiredNewName, NameCollisionOption option)
        {
            return Task.Run(() => File.Move(Path, System.IO.Path.Combine(destinationFolder.Path, desiredNewName), option == NameCollisionOption.ReplaceExisting));
        }

        /// <summary>
        /// Deletes the file.
        /// </summary>
        public Task DeleteAsync()
        {
            return Task.Run(() => File.Delete(Path));
        }
    }
}

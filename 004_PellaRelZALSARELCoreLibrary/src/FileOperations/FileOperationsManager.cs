/*
 * Carries out file requests described by a FileOperationsPayload. Process validates the payload,
 * then dispatches on its Operation to copy, move, extract a zip archive, delete a file or delete a
 * folder. Paths come from string keys in the payload's FileInfo dictionary, mostly FileName,
 * FileDir, TargetName and TargetDir. They are resolved through the Windows.Storage API and checked
 * afterwards with System.IO. Validation must run first, because it fills defaults into the payload
 * that the handlers read by indexer, notably DeleteSourceFile and, for Extract, the target name
 * and folder. Each handler reports failure by logging and returning false rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using Windows.Storage;

namespace PellaRel.ZALSAREL.CoreLibrary.FileOperations
{
    /// <summary>
    /// Holds no fields, so one instance can serve any number of payloads; all state travels in the
    /// payload, which ValidatePayload may change in place.
    /// </summary>
    public class FileOperationsManager
    {
        /// <summary>
        /// Process method is the handler for FileOperations requests
        /// </summary>
        public async Task<bool> Process(FileOperationsPayload payload)
        {
            // Stays false for a null or invalid payload and for any Operation value the switch
            // below has no case for.
            bool success = false;
            // validate payload first
            if (payload == null || !ValidatePayload(payload))
            {
                return success;
            }

            // ValidatePayload has already confirmed or filled the keys each handler reads by
            // indexer.
            switch (payload.Operation)
            {
                case FileOperationsEnum.Copy:
                    {
                        success = await CopyFileAsync(payload);
                    }
                    break;
                case FileOperationsEnum.Move:
                    {
                        success = await MoveFileAsync(payload);
                    }
                    break;

                case FileOperationsEnum.Extract:
                    {
                        success = await ExtractFileAsync(payload);
                    }
                    break;

                case FileOperationsEnum.DeleteFile:
                    {
                        success = await DeleteFileAsync(payload);
                    }
                    break;

                case FileOperationsEnum.DeleteFolder:
                    {
                        success = await DeleteFolderAsync(payload);
                    }
                    break;
            }

            return success;
        }

        /// <summary>
        /// Utility method to return name of the file.
        /// </summary>
        public string GetFilename(string path)
        {
            // The IsNullOrEmpty test already covers null; null or empty input yields an empty
            // string rather than throwing.
            if (path != null && !string.IsNullOrEmpty(path))
            {
                return Path.GetFileName(new Uri(path).LocalPath);
            }

            return string.Empty;
        }

        /// <summary>
        /// Copies file async for all platforms
        /// </summary>
        async Task<bool> CopyFileAsync(FileOperationsPayload payload)
        {
            bool success = false;
            try
            {
                var fileName = payload.FileInfo["FileName"];
                var fileDir = payload.FileInfo["FileDir"];
                var targetName = payload.FileInfo["TargetName"];
                var targetDir = payload.FileInfo["TargetDir"];
                // Resolving the folder and file before copying means a missing path throws here
                // and is caught below, where it is logged as a payload error.
                var targetFolder = await StorageFolder.GetFolderFromPathAsync(targetDir);
                var originalFile = await StorageFile.GetFileFromPathAsync(Path.Combine(fileDir, fileName));
                // ReplaceExisting overwrites any file already named TargetName in TargetDir, so a
                // repeated copy succeeds instead of failing.
                var copiedFile = await originalFile.CopyAsync(targetFolder, targetName, NameCollisionOption.ReplaceExisting);

                if (copiedFile != null)
                {
                    success = true;
                }
                else
                {
                    LoggingServices.Instance.WriteLine<FileOperationsManager>("CopyFileAsync - CopyAsync failed.", LogLevel.Error, null, LogFilters.ErrorsAndStartup);
                }
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<FileOperationsManager>("CopyFileAsync - Request Payload error", LogLevel.Error, null, LogFilters.ErrorsAndStartup);
            }

            return success;
        }

        /// <summary>
        /// Moves file async for all platforms
        /// </summary>
        async Task<bool> MoveFileAsync(FileOperationsPayload payload)
        {
            bool success = false;
            try
            {
                var fileName = payload.FileInfo["FileName"];
                var fileDir = payload.FileInfo["FileDir"];
                var targetName = payload.FileInfo["TargetName"];
                var targetDir = payload.FileInfo["TargetDir"];
                var targetFolder = await StorageFolder.GetFolderFromPathAsync(targetDir);
                var originalFile = await StorageFile.GetFileFromPathAsync(Path.Combine(fileDir, fileName));
                await originalFile.MoveAsync(targetFolder, targetName, NameCollisionOption.ReplaceExisting);

                // MoveAsync returns no file object, so success is judged by checking that
                // TargetName now exists in TargetDir.
                if (File.Exists(Path.Combine(targetDir, targetName)))
                {
                    success = true;
                }
                else
                {
                    LoggingServices.Instance.WriteLine<FileOperationsManager>("MoveFileAsync - MoveAsync failed.", LogLevel.Error, null, LogFilters.ErrorsAndStartup);
                }
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<FileOperationsManager>("MoveFileAsync - Request Payload error", LogLevel.Error, null, LogFilters.ErrorsAndStartup);
            }

            return success;
        }

        /// <summary>
        /// Extract file async for all platforms
        /// </summary>
        async Task<bool> ExtractFileAsync(FileOperationsPayload payload)
        {
            // Starts true, unlike the other handlers: only an exception in the try block turns it
            // false, and the results of the DeleteFileAsync calls inside do not affect it.
            bool success = true;
            try
            {
                // TargetName and TargetDir are present here even if the caller omitted them,
                // because ValidatePayload defaults them to FileName and FileDir for Extract.
                var fileName = payload.FileInfo["FileName"];
                var fileDir = payload.FileInfo["FileDir"];
                var targetName = payload.FileInfo["TargetName"];
                var targetDir = payload.FileInfo["TargetDir"];


                // remove the existing target file if already present.
                if (File.Exists(Path.Combine(targetDir, targetName))
                    && !string.Equals(Path.GetFullPath(Path.Combine(targetDir, targetName)), Path.GetFullPath(Path.Combine(fileDir, fileName)), StringComparison.OrdinalIgnoreCase))
                {
                    // The path comparison above keeps this from deleting the archive itself. With
                    // the targets defaulted, say FileName a.zip in C:\d, the target C:\d\a.zip is
                    // the source, so nothing is removed. Full paths are compared ignoring case.
                    var payloadFileDelete = new FileOperationsPayload(FileOperationsEnum.DeleteFile)
                                      .Add("FileName", targetName)
                                      .Add("FileDir", targetDir);
                    await DeleteFileAsync(payloadFileDelete);
                }

                // Unpacks into TargetDir. An entry that already
                // exists there makes this throw, which is caught below as a failure.
                ZipFile.ExtractToDirectory(Path.Combine(fileDir, fileName), targetDir);

                // Clean up the zip file after extract if its asked.
                if (bool.TryParse(payload.FileInfo["DeleteSourceFile"], out bool deleteSourceFile) && deleteSourceFile)
                {
                    // DeleteSourceFile is read by indexer. ValidatePayload stores False when the
                    // key is missing or cannot be parsed, so the key is present here, and the
                    // archive is kept unless the caller passed a value that parses as true, such
                    // as True or true.
                    var payload1 = new FileOperationsPayload(FileOperationsEnum.DeleteFile)
                                  .Add("FileName", fileName)
                                  .Add("FileDir", fileDir);
                    await DeleteFileAsync(payload1);
                }

            }
            catch (Exception ex)
            {
                // Logged with LogFilters.None, unlike the copy and move handlers, and includes the
                // exception message and any inner exception.
                LoggingServices.Instance.WriteLine<FileOperationsManager>("ExtractFileAsync. Exception:" + ex.Message + ex.InnerException?.ToString(),
                    LogLevel.Error, null, LogFilters.None);
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Deletes file async for all platforms
        /// </summary>
        async Task<bool> DeleteFileAsync(FileOperationsPayload payload)
        {
            bool success = false;
            try
            {
                var fileName = payload.FileInfo["FileName"];
                var fileDir = payload.FileInfo["FileDir"];
                // Both keys are read by indexer. ValidatePayload guarantees them for outside
                // requests, and ExtractFileAsync builds its delete payloads with exactly these two
                // keys.
                var originalFile = await StorageFile.GetFileFromPathAsync(Path.Combine(fileDir, fileName));

                await originalFile.DeleteAsync();
                // Success needs the file to be gone afterwards by a System.IO check, not just a
                // completed DeleteAsync.
                if (!File.Exists(Path.Combine(fileDir, fileName)))
                {
                    success = true;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<FileOperationsManager>("ExtractFileAsync. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);
            }

            return success;

        }

        /// <summary>
        /// Deletes folder async for all platforms
        /// </summary>
        async Task<bool> DeleteFolderAsync(FileOperationsPayload payload)
        {
            bool success = false;
            try
            {
                var fileDir = payload.FileInfo["FileDir"];
                // Only FileDir is used, since DeleteFolder is the one operation validated without
                // FileName.
                var folderToDelete = await StorageFolder.GetFolderFromPathAsync(fileDir);
                await folderToDelete.DeleteAsync();
                // As with file deletion, success is confirmed by the folder no longer existing.
                if (!Directory.Exists(fileDir))
                {
                    success = true;
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<FileOperationsManager>("ExtractFileAsync. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.None);

            }
            return success;
        }

        /// <summary>
        /// Validate the payload based on the operation sent in the payload with the required info, else fails gracefully
        /// </summary>
        /// <returns>boolean</returns>
        bool ValidatePayload(FileOperationsPayload payload)
        {
            bool ret;
            try
            {
                // DeleteFolder needs only a non-empty FileDir; every other operation needs a
                // non-empty FileName and FileDir, plus target keys that depend on the operation.
                if (payload.Operation == FileOperationsEnum.DeleteFolder)
                {
                    if (  (payload.FileInfo.TryGetValue("FileDir", out string folderDir)))
                    {
                        if (!string.IsNullOrEmpty(folderDir))
                        {
                            ret = true;
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }
                }
                else
                {
                    // A missing key or an empty value for FileName or FileDir rejects the payload;
                    // otherwise dummy1 and dummy2 hold those values for the Extract defaults
                    // below.
                    if (!(payload.FileInfo.TryGetValue("FileName", out string dummy1))
                        || !(payload.FileInfo.TryGetValue("FileDir", out string dummy2))
                        || string.IsNullOrEmpty(dummy1)
                        || string.IsNullOrEmpty(dummy2))
                    {
                        ret = false;
                    }
                    else
                    {
                        switch (payload.Operation)
                        {
                            case FileOperationsEnum.Copy:
                            case FileOperationsEnum.Move:
                                {
                                    // Copy and Move must name the destination explicitly; if
                                    // either target key is missing or empty, validation returns
                                    // false straight away.
                                    if (!(payload.FileInfo.TryGetValue("TargetName", out string dummyName))
                                    || !(payload.FileInfo.TryGetValue("TargetDir", out string dummyDir))
                                    || string.IsNullOrEmpty(dummyName)
                                    || string.IsNullOrEmpty(dummyDir))
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case FileOperationsEnum.Extract:
                                {
                                    // Fill up the TargetName and Directory payloads incase its empty.
                                    if (!(payload.FileInfo.TryGetValue("TargetName", out string dummyName))
                                    || string.IsNullOrEmpty(dummyName))
                                    {
                                        // Extract instead fills missing targets in place, writing
                                        // into the caller's FileInfo. A missing TargetName becomes
                                        // FileName and a missing TargetDir becomes FileDir, so the
                                        // archive unpacks next to itself.
                                        payload.FileInfo["TargetName"] = dummy1;
                                    }

                                    if (!(payload.FileInfo.TryGetValue("TargetDir", out string dummyDir))
                                    || string.IsNullOrEmpty(dummyDir))
                                    {
                                        payload.FileInfo["TargetDir"] = dummy2;
                                    }

                                    break;
                                }
                        }

                        // Runs for Copy, Move and Extract alike: a missing or non-boolean
                        // DeleteSourceFile is overwritten with False, which ExtractFileAsync
                        // relies on when it reads the key by indexer.
                        if (!(payload.FileInfo.TryGetValue("DeleteSourceFile", out string dummy))
                        || !bool.TryParse(dummy, out bool value))
                        {
                            // re-set to the default one.
                            payload.FileInfo["DeleteSourceFile"] = false.ToString(CultureInfo.InvariantCulture);
                        }

                        ret = true;
                    }
                }
            }
            catch(Exception ex)
            {
                // Catches anything thrown while reading the payload, for example from a null
                // FileInfo assigned through its public setter, and treats the payload as invalid.
                LoggingServices.Instance.WriteLine<FileOperationsManager>("ValidatePayload - Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.Error, null, LogFilters.ErrorsAndStartup);
                ret = false;
            }
            return ret;
        }
    }

    /// <summary>
    /// This is the Payload class to be sent to the FileOperationsManager. This has the list of tasks to be performed, and
    /// the required info to process the request 
    /// </summary>
    public class FileOperationsPayload
    {
        /// <summary>
        /// Starts with an empty dictionary, so Add and the validator's TryGetValue calls work
        /// without setup; Operation keeps its enum default until it is set.
        /// </summary>
        public FileOperationsPayload()
        {
            FileInfo = new Dictionary<string, string>();
        }

        public FileOperationsPayload(FileOperationsEnum operation) : this()
        {
            Operation = operation;
        }

        public Dictionary<string, string> FileInfo { get; set; }
        public FileOperationsEnum Operation { get; set; }

        /// <summary>
        /// Returns the payload itself so calls chain, as ExtractFileAsync does when it builds
        /// delete requests. Dictionary.Add throws ArgumentException on a duplicate key, so each key
        /// can be added only once; assign through FileInfo to replace a value.
        /// </summary>
        public FileOperationsPayload Add(string key, string value)
        {
            FileInfo.Add(key, value);

            return this;
        }
    }
}

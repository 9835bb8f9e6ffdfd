/*
 * Downloads files in two ways and reports the outcome. DownloadSvcAsync uses WebClient to write to
 * a plain path and answers with whether the file exists afterward. DownloadFile creates a
 * StorageFile and hands a BackgroundDownloader operation to HandleDownloadAsync, which returns the
 * HTTP status code as text or an error message. Both methods first ask
 * InternetConnectivityAvailable and give up when it answers no. HandleDownloadAsync shares _cts
 * and _activeDownloads across calls and replaces _cts on each call, and Dispose cancels whichever
 * token source is current.
 */
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.FileOperations;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Windows.Networking.BackgroundTransfer;
using Windows.Networking.Connectivity;
using Windows.Security.Credentials;
using Windows.Security.Cryptography;
using Windows.Storage;
using Windows.Storage.Streams;

namespace PellaRel.ZALSAREL.CoreLibrary.Downloads
{
    public class DownloadManager:IDisposable
    {
        #region Public Methods
        /// <summary>
        /// Holds an operation only while HandleDownloadAsync is awaiting it; the finally block
        /// there removes it again.
        /// </summary>
        private List<DownloadOperation> _activeDownloads;
        /// <summary>
        /// Replaced by every HandleDownloadAsync call, so after several downloads Dispose cancels
        /// only the token source made by the latest one.
        /// </summary>
        CancellationTokenSource _cts;
        public DownloadManager()
        {
            _activeDownloads = new List<DownloadOperation>();
            _cts = new CancellationTokenSource();
        }
        /// <summary>
        /// Returns true only when a file exists at fullPath once WebClient finishes. A null, empty
        /// or non-absolute URL gives false, as do no connectivity and any exception, which is
        /// logged. A whitespace-only URL passes the length check but fails TryCreate after
        /// trimming.
        /// </summary>
        public async Task<bool> DownloadSvcAsync(string strUrl, string fullPath)
        {
            try
            {
                if (strUrl != null && strUrl.Length > 0)
                {

                    Uri requestUri;
                    if (!Uri.TryCreate(Convert.ToString(strUrl.Trim()), UriKind.Absolute, out requestUri))
                    {
                        return false;
                    }

                    bool isNetWorkAvailable = await InternetConnectivityAvailable();

                    if (isNetWorkAvailable)
                    {
                        using (WebClient client = new WebClient())
                        {
                            Uri url=new Uri(strUrl);
                            client.DownloadProgressChanged += WebClientDownloadProgressChanged;
                            client.DownloadFileCompleted += WebClientDownloadCompleted;
                            // Faults on HTTP errors or an unwritable path, which lands in the
                            // catch below and returns false.
                            await client.DownloadFileTaskAsync(url, fullPath);

                            // Confirms that the file is present, not its size or content.
                            bool isfileexist=File.Exists(fullPath);
                            return isfileexist;
                        }
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<DownloadManager>("DownloadSvcAsync. No Internet:", LogLevel.Info);
                        return false;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DownloadManager>("DownloadSvcAsync. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Possible results: "No URL Link available" for a null or empty URL, "URI wrong" when the
        /// trimmed URL is not absolute, null when offline or on any exception, and otherwise the
        /// text from HandleDownloadAsync, such as "200" or an exception message. The file goes to
        /// the folder at fullPath when one is given, else to download_dir under the app's local
        /// folder.
        /// </summary>
        public async Task<string> DownloadFile(string strUrl, string download_dir, string fileName=null, string[] credentials = null, string fullPath = null)
        {
            try
            {
                //1.A. Check download url is valid or not
                if (null == strUrl || strUrl.Length == 0)
                {
                    return "No URL Link available";
                }

                // The name taken from the URL is kept unless fileName overrides it.
                var OS_Name = new FileOperationsManager().GetFilename(strUrl);
                if (fileName != null)
                {
                    OS_Name = fileName;
                }
                // The untrimmed URL is parsed first; if the Uri constructor rejects it, the
                // exception reaches the catch and the caller gets null instead of "URI wrong".
                Uri requestUri = new Uri(strUrl);
                Uri parsedUri;
                if (!Uri.TryCreate(Convert.ToString(strUrl.Trim()), UriKind.Absolute, out parsedUri))
                {
                    return "URI wrong";
                }

                bool isNetWorkAvailable = await InternetConnectivityAvailable();

                if (isNetWorkAvailable)
                {
                    StorageFolder entitlementsFolder;
                    if (!string.IsNullOrEmpty(fullPath))
                    {
                         entitlementsFolder = await StorageFolder.GetFolderFromPathAsync(fullPath);
                    }
                    else
                    {
                         // OpenIfExists reuses the folder on later calls instead of failing.
                         entitlementsFolder = await ApplicationData.Current.LocalFolder.CreateFolderAsync(download_dir, CreationCollisionOption.OpenIfExists);
                    }

                    // An existing file with the same name is replaced, and the file is created
                    // before the transfer begins.
                    StorageFile destinationFile = await entitlementsFolder.CreateFileAsync(OS_Name, CreationCollisionOption.ReplaceExisting);

                    BackgroundDownloader downloader = new BackgroundDownloader();

                    // Needs at least two entries, the user name at index 0 and the password at
                    // index 1; a shorter array throws and DownloadFile returns null.
                    if (credentials != null) {
                        downloader.ServerCredential = new PasswordCredential {
                            UserName = credentials[0],
                            Password = credentials[1]
                        };
                    }


                    DownloadOperation download = downloader.CreateDownload(requestUri, destinationFile);
                    download.Priority = BackgroundTransferPriority.High;

                    // Passing true makes HandleDownloadAsync start the operation rather than
                    // attach to one already running.
                    string returnValue = await HandleDownloadAsync(download, true);
 
                    return returnValue;
                }
                LoggingServices.Instance.WriteLine<DownloadManager>("DownloadFile. No Internet:", LogLevel.Info);
                return null;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DownloadManager>("Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Makes two checks: a network interface must be up, and the internet connection profile
        /// must report InternetAccess. A local-only or constrained connection therefore counts as
        /// offline. The work is synchronous; the Task only wraps the answer.
        /// </summary>
        public async Task<bool> InternetConnectivityAvailable()
        {
            var networkInterface = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            if (!networkInterface)
            {
                LoggingServices.Instance.WriteLine<DownloadManager>("CheckInternetConnectivity. No Internet", LogLevel.Info);
                return await Task.FromResult(false);
            }

            var connectionProfile = NetworkInformation.GetInternetConnectionProfile();
            return await Task.FromResult(connectionProfile != null && connectionProfile.GetNetworkConnectivityLevel() == NetworkConnectivityLevel.InternetAccess);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleans up only when called from Dispose(); with false it does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cts?.Cancel();
                _cts?.Dispose();
            }
        }

        /// <summary>
        /// Logs completion without reading e, so cancelled and failed WebClient downloads are
        /// logged the same way.
        /// </summary>
        private void WebClientDownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            LoggingServices.Instance.WriteLine<DownloadManager>("WebClientDownloadCompleted. File download complete", LogLevel.Info);
        }

        private void WebClientDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Returns "400" for a null operation. When the transfer ends it returns the response
        /// status code as invariant text, or an empty string if there is no response information.
        /// On failure or cancellation it returns the exception message. Each call installs a fresh
        /// token source that cancels after 600000 ms (10 minutes), so a longer transfer ends in the
        /// cancellation branch.
        /// </summary>
        private async Task<string> HandleDownloadAsync(DownloadOperation download, bool start)
        {
            if (download == null)
            {
                return "400";
            }

            try
            {
                _cts = new CancellationTokenSource();
                _cts.CancelAfter(600000);
                _activeDownloads.Add(download);
                var progressCallback = new Progress<DownloadOperation>(DownloadProgress);
                if (start)
                {
                    // start a new download
                    await download.StartAsync().AsTask(_cts.Token, progressCallback);
                }
                else
                {
                    // the download is already running (monitor it)
                    await download.AttachAsync().AsTask(_cts.Token, progressCallback);
                }

                var response1 = download.GetResponseInformation();
                // Invariant culture keeps the digits plain; for example, status 404 becomes "404"
                // on any locale.
                var statusCode = response1 != null ? response1.StatusCode.ToString(CultureInfo.InvariantCulture) : string.Empty;

                return statusCode;
            }
            catch (TaskCanceledException ex)
            {
                // download cancelled via _cts.Cancel
                LoggingServices.Instance.WriteLine<DownloadManager>("HandleDownloadAsync. Download cancelled: " + ex.Message + ex.InnerException, LogLevel.Error);
                return (ex.Message);
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DownloadManager>("HandleDownloadAsync. Exception: " + ex.Message + ex.InnerException, LogLevel.Error);
                return (ex.Message);
            }
            finally
            {
                // Runs on success, failure and cancellation, so the list keeps no finished
                // operations.
                _activeDownloads.Remove(download);
               
            }
        }

        /// <summary>
        /// Called through the Progress&lt;DownloadOperation&gt; built in HandleDownloadAsync each
        /// time the transfer reports progress.
        /// </summary>
        private void DownloadProgress(DownloadOperation download)
        {
            if (download.Progress.HasResponseChanged)
            {
                // this indicates the response has changed meaning we could have an error.
                var responseInfo = download.GetResponseInformation();
            }
        }

        #endregion Private Methods
    }
}

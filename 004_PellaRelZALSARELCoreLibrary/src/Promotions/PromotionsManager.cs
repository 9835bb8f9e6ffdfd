/*
 * Keeps a local "Promotions" cache of promotion data and banner images in the app's local storage.
 * TryDownloadMasterJSONZip downloads a zip, has FileOperationsManager extract one JSON file from
 * it and delete the zip, then hands that JSON to ParseJson to build a PromotionsModel.
 * GetPromotionImagesAsync takes such a model and downloads the banner images into the same folder.
 * It calls FileExistsInFolder first, so files already present are skipped unless a forced download
 * is asked for. Download and parse failures end in a null model, while image failures are logged
 * and rethrown.
 */
using System;
using System.IO.Compression;
using System.Threading.Tasks;
using PellaRel.ZALSAREL.CoreLibrary.Downloads;
using PellaRel.ZALSAREL.CoreLibrary.FileOperations;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using Windows.ApplicationModel;
using Windows.Storage;

namespace PellaRel.ZALSAREL.CoreLibrary.Promotions
{
    public class PromotionsManager
    {
        /// <summary>
        /// Reports whether an item of that name is in the named subfolder of local storage. Any
        /// exception, a missing folder included, gives false rather than an error, so callers treat
        /// "cannot tell" the same as "absent".
        /// </summary>
        public async Task<bool> FileExistsInFolder(string strFile, string folderName)
        {
            try
            {
                var softwareFolder = await Windows.Storage.ApplicationData.Current.LocalFolder.GetFolderAsync(folderName);

                return await softwareFolder.TryGetItemAsync(strFile) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deserialises a JSON file into T with Newtonsoft.Json. With bDefaultFile false, the file
        /// is read from the localFolderPath subfolder of local storage; with it true, it is read
        /// from the AssetsText folder of the installed package. An empty file leaves the freshly
        /// constructed T, so the caller gets defaults rather than null. Any failure is logged and
        /// rethrown as a plain Exception carrying only the message text.
        /// </summary>
        private async Task<T> ParseJson<T>(string strJsonFile, string localFolderPath, bool bDefaultFile = false, bool bGeneric = false) where T : new()
        {
            T t = new T();

            try
            {
                StorageFolder routineFolder;

                StorageFile jsonfile;

                if (!bDefaultFile)
                {
                    // OpenIfExists creates the subfolder on first use, so a missing folder does
                    // not fail here; only a missing file does.
                    routineFolder = await ApplicationData.Current.LocalFolder.CreateFolderAsync(localFolderPath, Windows.Storage.CreationCollisionOption.OpenIfExists);

                    try
                    {
                        jsonfile = await routineFolder.GetFileAsync(strJsonFile);
                    }
                    catch (Exception ex)
                    {
                        LoggingServices.Instance.WriteLine<PromotionsManager>("ParseJson. cant file path: " + localFolderPath + "\\" + strJsonFile + " Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
                        // The outer catch below also catches this, so a missing file is logged
                        // twice before the exception reaches the caller.
                        throw new Exception(ex.Message + ex.InnerException);
                    }
                }
                else
                {
                    routineFolder = Package.Current.InstalledLocation;
                    // The name is made relative to the install root; for example "a.json" becomes
                    // "AssetsText\a.json".
                    strJsonFile = "AssetsText\\" + strJsonFile;

                    jsonfile = await routineFolder.GetFileAsync(strJsonFile);
                }


                string strJson = await FileIO.ReadTextAsync(jsonfile);

                if (!string.IsNullOrEmpty(strJson))
                {
                    t = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(strJson);
                }
                else
                {
                    LoggingServices.Instance.WriteLine<PromotionsManager>("ParseJson. File is null or empty: " + jsonfile, LogLevel.Error, null, LogFilters.None);
                }

                jsonfile = null;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PromotionsManager>("ParseJson. path: " + localFolderPath + "\\" + strJsonFile + " Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
                throw new Exception(ex.Message);
            }

            return t;
        }

        /// <summary>
        /// Fetches and parses the master promotions data. Every failure path returns null, because
        /// all exceptions are caught and logged here, including the ones thrown on purpose below,
        /// so callers must check for null.
        /// </summary>
        private async Task<PromotionsModel> TryDownloadMasterJSONZip(string promotionsFolder)
        {
            PromotionsModel model = null;

            FileOperationsManager fopManager = new FileOperationsManager();
            
            try
            {
                using (var downloader = new DownloadManager())
                {
                    var strResult = await downloader.DownloadFile("https://gameplay.vendor.example/netstorage/IntelMarketingMaterial.zip", "Promotions");


                    // DownloadFile reports its outcome as a status string. Any value other than
                    // "200" deletes the zip named below from promotionsFolder before failing, so
                    // no leftover archive stays in the folder.
                    if (strResult != "200")
                    {
                        var payload = new FileOperationsPayload(FileOperationsEnum.DeleteFile)
                               .Add("FileName", "IntelMarketingMaterial.zip")
                               .Add("FileDir", promotionsFolder);
                        await fopManager.Process(payload);

                        throw new System.IO.IOException("Could not download zip file.");
                    }


                    // Only the named JSON entry is pulled into the same folder, and the zip is
                    // deleted afterwards; Process returning false is turned into an IOException
                    // that the catch below handles.
                    var filePayload = new FileOperationsPayload(FileOperationsEnum.Extract)
                                .Add("FileName", "IntelMarketingMaterial.zip")
                                .Add("FileDir", promotionsFolder)
                                .Add("TargetName", "IntelMarketingMaterial.json")
                                .Add("TargetDir", promotionsFolder)
                                .Add("DeleteSourceFile", true.ToString());

                    var bResult = await fopManager.Process(filePayload);

                    if (bResult)
                    {

                        model = await ParseJson<PromotionsModel>("IntelMarketingMaterial.json", "Promotions");
                    }
                    else
                    {

                        throw new System.IO.IOException("MasterJSONZip could not be extracted.");
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PromotionsManager>("TryDownloadMasterJSONZip. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.ErrorsAndStartup);
            }


            return model;
        }


        /// <summary>
        /// Downloads the banner image of each active game in the model into the "Promotions" local
        /// subfolder. A null model does nothing, and any failure is logged and rethrown with the
        /// inner exception's text appended.
        /// </summary>
        private async Task GetPromotionImagesAsync(PromotionsModel promotionsModel, bool bForceDownloadPromotion = false)
        {
            try
            {
                var softwareFolder = await Windows.Storage.ApplicationData.Current.LocalFolder.CreateFolderAsync("Promotions", Windows.Storage.CreationCollisionOption.OpenIfExists);

                if (promotionsModel != null && softwareFolder != null)
                {
                    using (DownloadManager downloadManager = new DownloadManager())
                    {
                        foreach (Games game in promotionsModel.games)
                        {
                            // Only games whose status is "0" are handled; any other value, such as
                            // "1", is skipped.
                            if (game.status.ToUpperInvariant().Equals("0", StringComparison.Ordinal) == true)
                            {
                                // Only the image of the first banner_promo entry is fetched,
                                // whatever its lang_code.
                                var url = game.banner_promo[0].promo_image.url;
                                var fileName = new FileOperationsManager().GetFilename(url);

                                var bFileExists = await FileExistsInFolder(fileName, softwareFolder.Path);

                                // The download runs when the file is absent or when
                                // bForceDownloadPromotion is true, so forcing refreshes images
                                // that are already cached; one DownloadManager serves every game
                                // and is disposed after the loop.
                                if ((bFileExists == false) | (bForceDownloadPromotion == true))
                                {
                                    await downloadManager.DownloadFile(url, "Promotions");
                                }

                                url = null;
                            }
                                                  
                        }
                    }
                }

                softwareFolder = null;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PromotionsManager>("GetPromotionImagesAsync. Exception:" + ex.Message + ex.InnerException, LogLevel.Error, null, LogFilters.None);
                throw new Exception(ex.Message + ex.InnerException);
            }
        }
    }
}

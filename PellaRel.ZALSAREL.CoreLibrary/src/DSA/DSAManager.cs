/*
 * Turns a JSON request into a JSON description of available graphics driver updates.
 * GetDriverUpdateDataAsync deserializes the request, asks ExternalClient for downloads by language
 * and country, keeps only graphics devices whose updated driver reports IsUpdate, and serializes a
 * DSAData result. Once the client is in use, failures are caught: their text goes into ErrorMsg,
 * and NoIDSACheckAsync decides whether they mean the assistant is absent (NoDSA) or are a real
 * error worth logging.
 */
using DSAExternalServiceProxy;
using PellaRel.ZALSAREL.CoreLibrary.DSA.Model;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using PellaRel.ZALSAREL.CoreLibrary.Logging;

namespace PellaRel.ZALSAREL.CoreLibrary.DSA
{
    public class DSAManager
    {
        public async Task<string> GetDriverUpdateDataAsync(string inputPayload)
        {
            LoggingServices.Instance.WriteLine<DSAManager>("GetDriverUpdateDataAsync. InputPayload:" + inputPayload, LogLevel.Debug);
            if (inputPayload == null)
            {
                LoggingServices.Instance.WriteLine<DSAManager>("GetDriverUpdateDataAsync. InputPayload is null", LogLevel.Error);
                return null;
            }
            // This sits outside both try blocks, so malformed JSON throws to the caller, while the
            // text "null" deserializes to null and takes the early null return below.
            var payload = JsonConvert.DeserializeObject<UpdateRequestPayload>(inputPayload);

            if (payload == null)
                return null;

            // Built before the query so both catch blocks can record ErrorMsg and NoDSA on it, and
            // it is still serialized at the end whatever happened.
            DSAData driverInfo = new DSAData();

            try
            {
                // A new client is made for each call; it is closed after a successful query and
                // aborted in the catch block.
                ExternalClient client = new ExternalClient();
                DetectionResult results = null;
                try
                {
                    LoggingServices.Instance.WriteLine<DSAManager>("GetDriverUpdateDataAsync. Connecting IDSA client", LogLevel.Debug);
                    results = await client.GetDownloadsAsync(payload.Language, payload.Country);
                    LoggingServices.Instance.WriteLine<DSAManager>("GetDriverUpdateDataAsync. Connected IDSA client", LogLevel.Debug);
                    client.Close();
                }
                catch (Exception ex)
                {
                    // String concatenation turns a null InnerException into nothing, so a message
                    // "Timeout" with no inner exception becomes "Timeout.".
                    driverInfo.ErrorMsg = (ex.Message + "." + ex.InnerException);
                    // A missing or unreachable assistant is reported as NoDSA rather than logged
                    // as an error, so a machine without it does not fill the log with errors. This
                    // client reports a refused connection as a connection error, not in those words.
                    if (ex.InnerException is HttpRequestException { HttpRequestError: HttpRequestError.ConnectionError } || await NoIDSACheckAsync(driverInfo.ErrorMsg))
                    {
                        driverInfo.NoDSA = true;
                        LoggingServices.Instance.WriteLine<DSAManager>("GetDriverUpdateDataAsync. No IDSA installed", LogLevel.Info);
                    }
                    else
                    {
                        LoggingServices.Instance.WriteLine<DSAManager>("GetDriverUpdateDataAsync. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
                    }
                    client.Abort();
                }

                // results stays null when the query failed, and either null skips this block,
                // leaving Devices null and SessionId zero in the output.
                if (results != null && results.Devices != null)
                {
                    driverInfo.SessionId = results.SessionId;
                    driverInfo.Devices = new System.Collections.Generic.List<PellaRel.ZALSAREL.CoreLibrary.DSA.Model.Device>();
                    // Counts every returned device, graphics or not and with or without an update,
                    // so it can exceed Devices.Count: 5 devices with one graphics update give
                    // UpdateCount 5 and one entry in Devices.
                    driverInfo.UpdateCount = results.Devices.Length;
                    foreach (var item in results.Devices)
                    {
                        // Case-insensitive match, so "Graphics" and "GRAPHICS" both pass; devices
                        // in any other category are skipped entirely.
                        if (string.Compare(item.Category, "graphics", System.StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            LoggingServices.Instance.WriteLine<DSAManager>("GetDriverUpdateDataAsync. Driver update device found", LogLevel.Debug);
                            //Update is available only if UpdatedDriver property is available.
                            var upDriver = item.UpdatedDriver;
                            if (upDriver == null)
                                continue;
                            PellaRel.ZALSAREL.CoreLibrary.DSA.Model.AvailableUpdate availableUpdateObj = new PellaRel.ZALSAREL.CoreLibrary.DSA.Model.AvailableUpdate()
                            {
                                Id = (int)upDriver.Id,
                                Name = upDriver.Name,
                                Description = upDriver.Description,
                                LongDescription = upDriver.ExtendedDescription,
                                ReleaseDate = upDriver.ReleaseDate,
                                Version = upDriver.UnmodifiedVersion,
                                IsUpdate = upDriver.IsUpdate
                            };
                            PellaRel.ZALSAREL.CoreLibrary.DSA.Model.Device deviceObj = new PellaRel.ZALSAREL.CoreLibrary.DSA.Model.Device()
                            {
                                Id = (int)item.Id,
                                Name = item.Name,
                                Category = item.Category,
                                CurrentDriverVersion = item.UnmodifiedCurrentDriverVersion,
                                DownloadUrl = item.UpdatedDriver != null ? item.UpdatedDriver.DcRecordUrl : "https://support.example/detect.html",
                                AvailableUpdate = availableUpdateObj
                            };

                            // Only updates flagged IsUpdate are kept; a graphics device whose
                            // driver entry has IsUpdate false is built and then dropped.
                            if ((deviceObj.AvailableUpdate != null) && deviceObj.AvailableUpdate.IsUpdate)
                            {
                                driverInfo.Devices.Add(deviceObj);
                                LoggingServices.Instance.WriteLine<DSAManager>("GetDriverUpdateDataAsync. New gfx driver update version:" + availableUpdateObj.Version, LogLevel.Info);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Reached when the failure is outside the inner try, such as creating the client
                // or mapping the results; here absence is judged from the message text alone.
                driverInfo.ErrorMsg = (e.Message + "." + e.InnerException);
                if (await NoIDSACheckAsync(driverInfo.ErrorMsg))
                {
                    driverInfo.NoDSA = true;
                }
                else
                {
                    LoggingServices.Instance.WriteLine<DSAManager>("GetDriverUpdateDataAsync. Exception:" + e.Message + e.InnerException, LogLevel.Error);
                }
            }

            return await Task.FromResult(JsonConvert.SerializeObject(driverInfo));	
        }

        /// <summary>
        /// Case-sensitive substring test on the combined message and inner-exception text, true for
        /// either phrase; it completes synchronously.
        /// </summary>
        private async Task<bool> NoIDSACheckAsync(string message)
        {
            if (message.Contains("There was no endpoint listening") || message.Contains("cannot be used for communication because it is in the Faulted state"))
            {
                return await Task.FromResult(true);
            }
            return await Task.FromResult(false);
        }
    }
}

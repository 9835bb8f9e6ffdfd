/*
 * Fetches a URL with an HTTP Basic authorization header and saves the body to outputPath,
 * returning true only when the server answers 200 OK. A WebException from creating or sending the
 * request gives false. Any other exception goes to the caller, including those thrown while
 * writing the file.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace PellaRel.ZALSAREL.CoreLibrary.Downloads
{
    public  class  SecureApiConnector
    {
        /// <summary>
        /// networkCredentials is Base64-encoded as given and placed after "Basic ", so it must
        /// already be in the user:password form that scheme expects.
        /// </summary>
        public async Task<bool> DownloadFileAsync(string urlPath, string outputPath,string networkCredentials)
        {
            HttpWebResponse response1 = null;
            try
            {
                var request1 = WebRequest.Create(new Uri(urlPath)) as HttpWebRequest;
                if(request1 != null)
                {
                    request1.PreAuthenticate = true;
                    request1.Headers.Add("Authorization", "Basic " + DecodeCredentials(networkCredentials));
                    request1.Method = "GET";
                    request1.Proxy = WebRequest.GetSystemWebProxy();

                    // wait for server response
                    WebResponse response = await request1.GetResponseAsync().ConfigureAwait(false);
                    response1 = (HttpWebResponse) response;
                }
            }
            catch(WebException)
            {
                return false;
            }
            
            // create output file directory incase it doesn't exist
            if(response1 != null && response1.StatusCode == HttpStatusCode.OK)
            {
                var dir = new FileInfo(outputPath);
                // Creates any missing parent folders. Without this, File.Create throws when the
                // folder does not exist.
                dir.Directory.Create();

                // save file
                using(var stream = File.Create(outputPath))
                {
                    using(var sourceStream = response1.GetResponseStream())
                    {
                        // A null response stream leaves an empty file at outputPath, and the
                        // method still returns true.
                        sourceStream?.CopyTo(stream);
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Each character becomes one ISO-8859-1 byte before Base64 encoding; for example, "ab"
        /// gives the bytes 0x61 0x62 and then "YWI=". Characters outside that set are not kept as
        /// they are.
        /// </summary>
        private string DecodeCredentials(string credentials)
        {
            return Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(credentials));
        }
    }
}

using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace DSAExternalServiceProxy
{
    /// <summary>
    /// Client of the driver-support service's IExternal contract over BasicHttpBinding. The
    /// service runs on this machine; its address is the environment variable
    /// DSA_EXTERNAL_ADDRESS, by default http://localhost:28380/DSA/External.
    /// </summary>
    public partial class ExternalClient : ClientBase<IExternal>
    {
        public const string AddressSetting = "DSA_EXTERNAL_ADDRESS";
        public const string DefaultAddress = "http://localhost:28380/DSA/External";

        public ExternalClient()
            : base(new BasicHttpBinding(), new EndpointAddress(GetAddress()))
        {
        }

        public Task<DetectionResult> GetDownloadsAsync(string language, string country)
        {
            return Channel.GetDownloadsAsync(language, country);
        }

        private static string GetAddress()
        {
            string address = Environment.GetEnvironmentVariable(AddressSetting);
            return string.IsNullOrEmpty(address) ? DefaultAddress : address;
        }
    }
}

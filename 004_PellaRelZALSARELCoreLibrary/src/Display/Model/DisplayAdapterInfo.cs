/*
 * Adapter identification strings (vendor, device, revision, PnP ID, registry key, OS name and
 * adapter name) together with one monitor's information.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct DisplayAdapterInfo
    {
        public string VendorID;
        public string DeviceID;
        public string HWRevisionID;
        public string PnPDeviceID;
        public string DeviceRegKey;
        public string OSDeviceName;
        public string AdapterName;
        public MonitorInformation monitorInfo;
    }
}

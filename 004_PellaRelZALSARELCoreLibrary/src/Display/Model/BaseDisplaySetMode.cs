/*
 * Serializable request payloads for display operations. BaseDisplaySetMode stores a payload type
 * and a device id and implements IDisplayPayload. The clone and collage payloads derive from it,
 * always pass DiplayPayloadType.Generic and use their source argument as the device id. The bezel
 * payload does not derive from the base: it describes a tiled layout by its horizontal and
 * vertical tile counts and an array of child entries.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class CloneMonitorDeviceNamePayload : BaseDisplaySetMode
    {
        /// <summary>
        /// Because Type is always Generic here, Type alone cannot tell a clone request from a
        /// collage request.
        /// </summary>
        public CloneMonitorDeviceNamePayload(string source, string destination) : base(DiplayPayloadType.Generic, source)
        {
            Destination = destination;
        }

        public string Destination { get; set; }
    }
    
    [System.Serializable]
    public class BaseDisplaySetMode : IDisplayPayload
    {
        public BaseDisplaySetMode(DiplayPayloadType type, string deviceId)
        {
            Type = type;
            DeviceId = deviceId;
        }

        public DiplayPayloadType Type { get; set; }
        public string DeviceId { get; set; }
    }
    
    [System.Serializable]
    public sealed class CollageMonitorDeviceNamePayload : BaseDisplaySetMode
    {
        public CollageMonitorDeviceNamePayload(string source, string destination, CollageType action) : base(DiplayPayloadType.Generic, source)
        {
            Destination = destination;
            Action = action;
        }

        public string Destination { get; set; }
        public CollageType Action { get; set; }
    }

    [System.Serializable]
    public sealed class CollageBezelYangraPayload : System.Object
    {
        public string DisplayUID { get; set; }
        public int TotalNumberOfHTiles { get; set; }
        public int TotalNumberOfVTiles { get; set; }
        public CollageChildInfo[] CollageChildInfo { get; set; }
    }
}

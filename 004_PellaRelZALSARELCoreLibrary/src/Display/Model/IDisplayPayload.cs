/*
 * Read-only payload tag and device ID shared by display payload types.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public interface IDisplayPayload
    {       
        DiplayPayloadType Type { get; }
        string DeviceId { get; }
    }
}

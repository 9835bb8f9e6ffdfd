using System.ServiceModel;

namespace PellaRel.ZALSAREL.CommunicationService
{
    /// <summary>
    /// The service's one endpoint contract: every operation of the echo, display, system, power,
    /// video, driver-update and registry contracts.
    /// </summary>
    [ServiceContract]
    public interface IIGCC : IPing, IDisplayService, ISystemService, IPowerService, IVideoService, IDSAService, IRegistryService
    {
    }
}

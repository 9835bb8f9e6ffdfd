using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.ControlAPI
{
    /// <summary>
    /// An adapter's LUID with the properties the control library reported for it.
    /// </summary>
    public struct AdapterProperties
    {
        public LUID adapterId;
        public ctl_device_adapter_properties_t properties;
    }
}

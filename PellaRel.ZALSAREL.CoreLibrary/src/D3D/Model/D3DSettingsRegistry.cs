using System.Collections.Generic;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.Model
{
    /// <summary>
    /// A binary 3D setting to write into the driver key of the adapters at these PCI locations.
    /// </summary>
    public class D3DSettingsRegistry
    {
        public string Name { get; set; }
        public byte[] Value { get; set; }
        public List<PCILocation> PCIInfo { get; set; }
    }
}

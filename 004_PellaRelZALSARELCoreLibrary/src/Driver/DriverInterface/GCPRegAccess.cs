/*
 * Pairs a value name with a GCPRegLocation and a uint size.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    public struct GCPRegAccess
    { 
         public string ValueName;
         public GCPRegLocation Location;
         public uint Size;
    };
}

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    /// <summary>
    /// A variable-length escape payload: dwSize bytes of rawData are sent after the header and the
    /// driver's answer is copied back into the same array. It is never marshalled as a structure.
    /// </summary>
    public struct RAWDATA
    {
        public uint dwSize;
        public byte[] rawData;
    }
}

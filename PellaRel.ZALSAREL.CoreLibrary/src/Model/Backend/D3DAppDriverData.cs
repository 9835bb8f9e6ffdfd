/*
 * Plain data holders for per-application and global driver settings: each carries raw ByteData,
 * and the two return types add a DataPresent flag beside it. The LUID halves are kept here as
 * signed ints, unlike the unsigned fields of the LUID struct.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Model.Backend
{
    public class D3DAppDriverData
    {
        /// <summary>
        /// Sets Type and ProfileId to zero. Id and ByteData stay null until they are assigned.
        /// </summary>
        public D3DAppDriverData()
        {
            Type = 0;
            ProfileId = 0;
        }

        public string Id { get; set; }
        public int Type { get; set; }
        public int ProfileId { get; set; }
        public byte[] ByteData { get; set; }
        public int LUIDHigh { get; set; }
        public int LUIDLow { get; set; }
    }

    public class D3DAppDriverReturnData
    {
        public string AppName { get; set; }
        public byte[] ByteData { get; set; }
        public bool DataPresent { get; set; }
    }

    public class D3DGlobalSettingData
    {
        public int Id { get; set; }
        public int LUIDHigh { get; set; }
        public int LUIDLow { get; set; }
        public byte[] ByteData { get; set; }
    }

    public class D3DGlobalAppDriverReturnData
    {
        public byte[] ByteData { get; set; }
        public bool DataPresent { get; set; }
    }
}

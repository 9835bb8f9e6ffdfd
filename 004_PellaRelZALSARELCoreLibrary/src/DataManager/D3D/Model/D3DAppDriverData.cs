namespace PellaRel.ZALSAREL.CoreLibrary.DataManager.D3D.Model
{
    /// <summary>
    /// Object to Save or Update the D3D Geometry configuration
    /// </summary>
    public class D3DAppDriverData
    {
        /// <summary>
        /// constructor
        /// </summary>
        public D3DAppDriverData()
        {
            // Type and ProfileId start at zero, so a record saved without setting them stores zero
            // for both.
            Type = 0;
            ProfileId = 0;
        }
        /// <summary>
        /// Application name used as the key of the D3D Geometry data
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Type has no documented meaning here; keep the stored value unchanged when updating an
        /// existing record.
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// ProfileId that contains the D3D Geometry data
        /// </summary>
        public int ProfileId { get; set; }
        /// <summary>
        /// D3D data of the Application as a serialized Object.
        /// </summary>
        public byte[] ByteData { get; set; }

    }
}

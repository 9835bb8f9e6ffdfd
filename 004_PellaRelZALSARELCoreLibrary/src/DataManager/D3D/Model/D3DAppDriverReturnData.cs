namespace PellaRel.ZALSAREL.CoreLibrary.DataManager.D3D.Model
{
    /// <summary>
    /// Object for a return from a D3D Geometry save
    /// </summary>
    public class D3DAppDriverReturnData
    {
        /// <summary>
        /// Application name with the D3D Geometry
        /// </summary>
        public string AppName { get; set; }
        /// <summary>
        /// Data attached to the D3D Geometry
        /// </summary>
        public byte[] ByteData { get; set; }
        /// <summary>
        /// Flag to check if there is data present for the D3D Geometry type
        /// </summary>
        public bool DataPresent { get; set; }
    }
}

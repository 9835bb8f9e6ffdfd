/*
 * Plain record keyed by a string Id, holding raw bytes.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.DataManager.D3D.Model
{
    public class D3DGameDriverData
    {
        public string Id { get; set; }

        public byte[] ByteData { get; set; }
    }
}

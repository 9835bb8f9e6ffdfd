/*
 * Plain record keyed by an integer Id, holding string Data.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.DataManager.D3D.Model
{
    public class D3DData
    {

        public int Id { get; set; }

        public string Data { get; set; }
    }
}

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.Model
{
    /// <summary>
    /// 3D features an adapter's driver offers.
    /// </summary>
    public class D3DFeatures
    {
        public bool AdaptiveTessellation { get; set; }
    }
}

namespace PellaRel.ZALSAREL.CoreLibrary.D3D.Model
{
    /// <summary>
    /// Whether a game profile was written.
    /// </summary>
    public class D3DDriverPayload
    {
        public bool Status { get; set; }
    }

    /// <summary>
    /// Whether a game profile was deleted.
    /// </summary>
    public class D3DDeleteDriverPayload
    {
        public bool Status { get; set; }
    }
}

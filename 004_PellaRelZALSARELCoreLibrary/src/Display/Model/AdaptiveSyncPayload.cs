/*
 * Serializable wrapper that carries a single AdaptiveSync value in its Values property.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class AdaptiveSyncPayload
    {
        public AdaptiveSync Values { get; set; }
    }
}

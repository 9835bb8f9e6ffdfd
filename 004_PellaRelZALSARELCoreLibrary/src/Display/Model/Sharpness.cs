/*
 * Serializable sharpness state with an intensity, an enable flag and a support flag; unlike most
 * payloads here, it is not sealed.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public class Sharpness
    {
        public int SharpnessIntensity { get; set; }

        public bool Enable { get; set; }

        public bool Supported { get; set; }
    }
}

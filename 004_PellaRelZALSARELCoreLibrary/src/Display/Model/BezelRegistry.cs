/*
 * Serializable holder for a single flag, ShowBezel, which the constructor sets to false.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class BezelRegistry : System.Object
    {
        public BezelRegistry() : base()
        {
            ShowBezel = false;
        }

        public bool ShowBezel { get; set; }
    }
}

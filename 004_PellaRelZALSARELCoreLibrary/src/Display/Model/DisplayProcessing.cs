/*
 * A support flag with the supported and current IT content flag sets.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct DisplayProcessing
    {
        public bool Supported;
        public ITContent SupportedITContent;
        public ITContent CurrentITContent;
    }
}

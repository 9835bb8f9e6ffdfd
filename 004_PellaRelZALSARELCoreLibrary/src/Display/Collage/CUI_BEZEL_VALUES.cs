/*
 * Holds two integer X/Y pairs as one value type.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Collage
{
    public struct CUI_BEZEL_VALUES
    {
        public int lBezelX, lBezelY;
        /// <summary>
        /// Nothing here checks these against the first pair.
        /// </summary>
        public int lMaxBezelX, lMaxBezelY;
    }
}

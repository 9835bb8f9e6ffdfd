/*
 * Serializable pair of maximum horizontal and vertical sizes, held as strings rather than numbers.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class ImageSize
    {
        public string MaxHorizontalSize { get; set; }

        public string MaxVerticalSize { get; set; }
    }
}

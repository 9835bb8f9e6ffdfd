/*
 * Declares DisplayCollage, a class with only an empty parameterless constructor.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Collage
{
    public class DisplayCollage
    {
        public DisplayCollage()
        {

        }
    }
}

/*
 * Declares an empty class with only a parameterless constructor; in the sharpness and scaling code
 * here it appears only as the type argument to LoggingServices.Instance.WriteLine.
 */
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Structs;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Display.Native;
using width = PellaRel.ZALSAREL.CoreLibrary.Driver.Structs.Width;
using height = PellaRel.ZALSAREL.CoreLibrary.Driver.Structs.Height;
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Manager
{
    public class DisplayInfo
    {
        public DisplayInfo()
        {

        }
    }
}

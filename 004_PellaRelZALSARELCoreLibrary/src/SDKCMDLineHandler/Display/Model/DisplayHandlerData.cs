/*
 * Holds method names as string constants, each spelled the same as its constant, in a group that
 * reads display state and a group that sets color and sharpness.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.SDKCMDLineHandler.Display.Model
{
    public class DisplayHandlerData
    {
        //Get Methods
        public const string GetEDID = "GetEDID";
        public const string GetCurrentResolution = "GetCurrentResolution";
        public const string GetAllDisplayAdapters= "GetAllDisplayAdapters";
        public const string GetAllDisplayColorHSY = "GetAllDisplayColorHSY";
        public const string GetAllDisplaySharpness = "GetAllDisplaySharpness";

        //Set Methods
        public const string SetDisplayColorHueSaturation = "SetDisplayColorHueSaturation";
        /// <summary>
        /// Sharpness and color have both get and set names here, while EDID, resolution and
        /// adapters have get names only.
        /// </summary>
        public const string SetDisplayColorYCbCr = "SetDisplayColorYCbCr";
        public const string SetDisplaySharpness = "SetDisplaySharpness";
    }

}

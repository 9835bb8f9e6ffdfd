/*
 * Holds the GUID strings that DisplaySvcInterface switches on to pick its get and set colour
 * operations.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Svc.Model
{
    public class DisplaySvcGuids
    {
        public const string GUID_GET_DISPLAY_COLOR = "c4e8522f-7aa0-4245-94af-79ed3bc90074";
        public const string GUID_SET_DISPLAY_COLOR = "02cb9096-f833-46ff-94a8-f7554b009bc2";
    }
}

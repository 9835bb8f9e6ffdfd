/*
 * Component groups with explicit values 0 through 7, independent of declaration order.
 */
namespace IXROREL.CommonLibrary.Model.Bridge
{
    public enum AllComponents
    {
        DisplayGeneral = 0,
        DisplayInfo = 1,
        Power = 2,
        Video = 3,
        SystemInformation = 4,
        GlobalSettings = 5,
        AllGraphicsInfo = 6,
        BezelEnable = 7
    }
}

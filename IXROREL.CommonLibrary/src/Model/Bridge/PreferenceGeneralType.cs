/*
 * Lists general preference requests and user modes; in the user modes, Unknown is 2.
 */
namespace IXROREL.CommonLibrary.Model.Bridge
{
    public enum PreferenceGeneralType
    {
        Show_Gaming_Info,
        Get_Lock_Display,
        Set_Lock_Display
    }

    public enum UserModesEnum
    {
        Gaming,
        Corporate,
        Unknown
    }
}

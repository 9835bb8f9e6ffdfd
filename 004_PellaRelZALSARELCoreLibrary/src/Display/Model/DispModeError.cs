/*
 * Mode-change results: zero means success and ErrorNone is an alias for it, 1 is Restart, and
 * every failure code is negative.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum DispModeError
    {
        Successful = 0,
        ErrorNone = Successful,
        Restart = 1,
        Failed = -1,
        BadMode = -2,
        NotUpdated = -3,
        BadFlags = -4,
        BadParam = -5,
        BadDualView = -6,
        ModeExists = -7,
        ModeNotSupported = -8
    }

}

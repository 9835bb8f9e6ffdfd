/*
 * Four rotation action values, implicitly numbered 0 through 3 in declaration order.
 */
namespace IXROREL.CommonLibrary.Model.HotKey
{
    /// <summary>
    /// Hotkey actions.
    /// </summary>
    public enum HotKeyActionID
    {
        Rotate0,
        Rotate90,
        Rotate180,
        Rotate270
    }
}

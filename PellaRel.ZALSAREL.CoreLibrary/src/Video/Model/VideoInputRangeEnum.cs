/*
 * Codes for a video input range setting, where 0 disables it.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Video.Model
{
    public enum VideoInputRangeEnum: int
    {
        Disable = 0,
        Limited = 1,
        Full = 2,
    }
}

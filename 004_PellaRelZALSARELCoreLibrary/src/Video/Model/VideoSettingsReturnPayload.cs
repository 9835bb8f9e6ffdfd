/*
 * Holds one success flag, false until set.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Video.Model
{
    public class VideoSettingsReturnPayload
    {
        public bool Status { get; set; }
    }
}

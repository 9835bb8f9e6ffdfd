/*
 * Holds a single boolean Status for a video settings result.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Video.Model;

public class VideoSettingsReturnPayload
{
    public bool Status { get; set; }
}

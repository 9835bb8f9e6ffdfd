/*
 * Zero is invalid; present and not-present follow as 1 and 2.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum HDMIConstants
    {
        INVALID = 0,
        HDMI_PRESENT,
        HDMI_NOTPRESENT
    }
}

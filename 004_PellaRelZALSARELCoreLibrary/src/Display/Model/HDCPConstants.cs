/*
 * Zero marks an invalid version; the two versions follow as 1 and 2.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum HDCPConstants
    {
        INVALIDHDCPVERSION = 0,
        HDCP1_4,
        HDCP2_2
    }
}

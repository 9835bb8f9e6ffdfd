/*
 * Four nested byte-packed structs form the display details payload. The monitor's HDCP version is
 * therefore reached as stDisplayDeviceCaps.stDiagInfo.HdcpVersionInfo.MonitorHdcpVersion, and Pack
 * = 1 leaves no padding between fields.
 */
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{
    /// <summary>
    /// The caller sets ulDisplayUID; the driver fills the port and the display's capabilities.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CUI_ESC_QUERY_DISPLAY_DETAILS_ARGS
    {
        public uint ulDisplayUID;
        public CUI_ESC_PORT_TYPES ePortType;
        public CUI_ESC_DISPLAY_DEVICE_CAPS stDisplayDeviceCaps;
    }

    /// <summary>
    /// Each wrapper from here on holds a single field, so its size equals the size of that field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CUI_ESC_DISPLAY_DEVICE_CAPS
    {
        public CUI_ESC_DIAG_INFO stDiagInfo;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CUI_ESC_DIAG_INFO
    {
        public CUI_ESC_HDCP_VERSION_INFO HdcpVersionInfo;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CUI_ESC_HDCP_VERSION_INFO
    {
        public CUI_ESC_HDCP_VERSION MonitorHdcpVersion;
    }
}

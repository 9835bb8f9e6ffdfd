/*
 * Declares the uint-backed version kinds and escape codes used to address driver escape calls.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{
    #pragma warning disable
    public enum CUI_ESC_VERSION_TYPE :
       uint
    {
        /// CUI_ESC_VBIOSVersion -> 0
        CUI_ESC_VBIOSVersion = 0,

        /// CUI_ESC_GOPVersion -> 1
        CUI_ESC_GOPVersion = 1,
    }

    /// <summary>
    /// DISPLAY_CONTROL and CUICOM_CONTROL share the value 1, so Enum.ToString on 1 may return
    /// either name, and a switch cannot tell the two apart.
    /// </summary>
    public enum GFX_ESCAPE_CODE : uint
    {
        GFX_ESCAPE_CODE_DEBUG_CONTROL = 0,
        GFX_ESCAPE_DISPLAY_CONTROL = 1,
        GFX_ESCAPE_CUICOM_CONTROL = 1,
        GFX_ESCAPE_GMM_CONTROL = 2,
        GFX_ESCAPE_CAMARILLO_CONTROL = 3,
        GFX_ESCAPE_ROTATION_CONTROL = 4,
        GFX_ESCAPE_PAVP_CONTROL = 5,
        GFX_ESCAPE_UMD_GENERAL_CONTROL = 6,
        GFX_ESCAPE_RESOURCE_CONTROL = 7,
        GFX_ESCAPE_SOFTBIOS_CONTROL = 8,
        GFX_ESCAPE_ACPI_CONTROL = 9,
        GFX_ESCAPE_CODE_KM_DAF = 10,
        GFX_ESCAPE_CODE_PERF_CONTROL = 11,
        GFX_ESCAPE_IGPA_INSTRUMENTATION_CONTROL = 12,
        GFX_ESCAPE_CODE_OCA_TEST_CONTROL = 13,
        GFX_ESCAPE_AUTHCHANNEL = 14,
        GFX_ESCAPE_SHARED_RESOURCE = 15,
        GFX_ESCAPE_PWRCONS_CONTROL = 16,
        GFX_ESCAPE_KMD = 17,
        GFX_ESCAPE_DDE = 18,
        GFX_ESCAPE_IFFS = 19,
        GFX_ESCAPE_TOOLS_CONTROL = 20,
        GFX_ESCAPE_ULT_FW = 21,
        GFX_ESCAPE_HDCP_SRVC = 22,
        GFX_ESCAPE_KM_GUC = 23,
        GFX_ESCAPE_EVENT_PROFILING = 24,
        GFX_ESCAPE_WAFTR = 25,
        GFX_ESCAPE_KM_GUC_INTERNAL = 26,
        GFX_ESCAPE_PSMI = 27,
        /// <summary>
        /// Codes jump from 27 to 100. GFX_MAX_ESCAPE_CODES (107) is one past the last code, 106,
        /// not a count, since only 35 distinct values are defined.
        /// </summary>
        GFX_ESCAPE_PERF_STATS = 100,
        GFX_ESCAPE_SW_DECRYPTION = 101,
        GFX_ESCAPE_CHECK_PRESENT_DURATION_SUPPORT = 102,
        GFX_ESCAPE_GET_DISPLAYINFO_ESCAPE = 103,
        GFX_ESCAPE_VIRTUAL_DISPLAYS = 104,
        GFX_ESCAPE_SECURESPRITE_BANDWIDTH = 105,
        GFX_ESCAPE_MISC = 106,
        GFX_MAX_ESCAPE_CODES = 107,
    }
    #pragma warning restore
}

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    /// <summary>
    /// Escape categories sent to the display driver; values are uint and must match the driver's
    /// numbering, so never renumber or reorder existing members.
    /// </summary>
    public enum GFX_ESCAPE_CODE : uint
    {
        GFX_ESCAPE_CODE_DEBUG_CONTROL = 0,
        GFX_ESCAPE_DISPLAY_CONTROL = 1,
        /// <summary>
        /// An alias sharing value 1 with GFX_ESCAPE_DISPLAY_CONTROL, so the two compare equal and
        /// ToString may return either name.
        /// </summary>
        GFX_ESCAPE_CUICOM_CONTROL = GFX_ESCAPE_DISPLAY_CONTROL,
        GFX_ESCAPE_GMM_CONTROL = 2,
        GFX_ESCAPE_CAMARILLO_CONTROL = 3,
        GFX_ESCAPE_ROTATION_CONTROL = 4,
        GFX_ESCAPE_PAVP_CONTROL = 5,
        GFX_ESCAPE_UMD_GENERAL_CONTROL = 6,
        GFX_ESCAPE_RESOURCE_CONTROL = 7,
        GFX_ESCAPE_SOFTBIOS_CONTROL = 8,
        GFX_ESCAPE_ACPI_CONTROL = 9,
        GFX_ESCAPE_CODE_KM_DAF = 10,
        GFX_ESCAPE_CODE_PERF_CONTROL = 11,                  // Performance Control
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
        GFX_ESCAPE_WAFTR = 25,                              // Workload aware frequency tuning
        GFX_ESCAPE_KM_GUC_INTERNAL = 26,
        GFX_ESCAPE_PSMI = 27,
        /// <summary>
        /// Numbering jumps from 27 to 100 here; new members must keep the driver's values rather
        /// than continue the sequence.
        /// </summary>
        GFX_ESCAPE_PERF_STATS = 100,
        GFX_ESCAPE_SW_DECRYPTION = 101,
        GFX_ESCAPE_CHECK_PRESENT_DURATION_SUPPORT = 102,    // Check Present Duration support
        GFX_ESCAPE_GET_DISPLAYINFO_ESCAPE = 103,            // (KCD2+) Used to send display INI structure for a particular display.
                                                            // To be used only by Gfx-Control-Panel to get a few properties about the display.
                                                            // This escape is only available in PROGRAM DISPLAY INITIALIZATION state.
        GFX_ESCAPE_VIRTUAL_DISPLAYS = 104,                  // (SKL+) Used to support wmem HDMI secure path
        /// <summary>
        /// No explicit value, so it takes 105 from the member before it; inserting a member above
        /// would shift it.
        /// </summary>
        GFX_ESCAPE_SECURESPRITE_BANDWIDTH,                  // (ICL+) TSP01 Testing Only: SecureSprite to escape to query bandwidth for secure sprite
        GFX_ESCAPE_MISC = 106,                              // Miscellaneous escape
        /// <summary>
        /// Count marker one past the last code, not a real escape; keep it above every member.
        /// </summary>
        GFX_MAX_ESCAPE_CODES = 107
    }
}

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    public enum GFX_ESCAPE_CODE_T : uint
    {
        GFX_ESCAPE_CODE_DEBUG_CONTROL    = 0x0000,    /**< Escape code used for Graphics Debugger Interface (GDI) calls                 */
        GFX_ESCAPE_DISPLAY_CONTROL       = 0x0001,    /**< Escape code used for Display Control calls                                   */
        /// <summary>
        /// Shares the value 0x0001 with GFX_ESCAPE_DISPLAY_CONTROL, so the two names are
        /// interchangeable and ToString on either may print either name.
        /// </summary>
        GFX_ESCAPE_CUICOM_CONTROL        = 0x0001,    /**< Escape code used for CUICOM Control */
        GFX_ESCAPE_GMM_CONTROL           = 0x0002,    /**< Escape code used for Graphics Mode Manager(GMM) calls                        */
        GFX_ESCAPE_CAMARILLO_CONTROL     = 0x0003,    /**< Escape code used for Camarillo (Wireless Display) calls                      */
        GFX_ESCAPE_ROTATION_CONTROL      = 0x0004,    /**< Escape code used for Display rotation calls                                  */
        GFX_ESCAPE_PAVP_CONTROL          = 0x0005,    /**< Escape code used for PAVP calls.                                             */ 
        GFX_ESCAPE_UMD_GENERAL_CONTROL   = 0x0006,    /**< Escape code used for UMD Query General calls.                                */  
        GFX_ESCAPE_RESOURCE_CONTROL      = 0x0007,    /**< Escape code used for Resource Residency calls.                               */
        GFX_ESCAPE_SOFTBIOS_CONTROL      = 0x0008,    /**< Escape code used for Softbios handling                                       */
        GFX_ESCAPE_ACPI_CONTROL          = 0x0009,    /**< Escape code used to handle MUX controls on Windows*                          */
        GFX_ESCAPE_CODE_KM_DAF           = 0x000A,    /**< Escape code used for Kernel Mode DAF                                         */
        GFX_ESCAPE_CODE_PERF_CONTROL     = 0x000B,    /**< Perf related request                                                         */
        GFX_ESCAPE_IGPA_INSTRUMENTATION_CONTROL = 0x000C,    /**< Escape code used for Kernel to UMD communication for IGPA instrumentation   */
        GFX_ESCAPE_CODE_OCA_TEST_CONTROL = 0x000D,    /**< Escape code used for OCA Test Framework                                      */
        GFX_ESCAPE_AUTHCHANNEL           = 0x000E,    /**< Escape code used IGSC AUTH through I915                                      */
        GFX_ESCAPE_SHARED_RESOURCE       = 0x000F,    /**< Escape code used to share resource among various components                  */
        GFX_ESCAPE_PWRCONS_CONTROL       = 0x0010,    /**< Escape code for power conservation                                           */
        GFX_ESCAPE_KMD                   = 0x0011,    /**< Escape code for requests from KM_D                                           */
        GFX_ESCAPE_DDE                   = 0x0012,    /**< Escape code for requests from Display Drivers Escapes                          */
        GFX_ESCAPE_IFFS                  = 0x0013,    /**< Escape code for requests from Interactive Firmware Flash Solution (IFFS) tool  */
        GFX_ESCAPE_TOOLS_CONTROL         = 0x0014,    /**< Escape code used for Tools Control calls                                     */
        GFX_ESCAPE_ULT_FW                = 0x0015,    /**< Escape code used for ULT-FW commands with capcode handling KMD               */ 
        GFX_ESCAPE_HDCP_SRVC             = 0x0016,    /**< Escape code for HDCP Server control 			       */
		GFX_ESCAPE_KM_GUC                = 0x0017,    /**< Escape code for Kernel Mode GuC  */
        GFX_ESCAPE_EVENT_PROFILING       = 0x0018,    /**< Escape code for <OBSOLETE> Event profiling   info collections                   */
        GFX_ESCAPE_WAFTR                 = 0x0019,    /**< Escape code for WAFTR                                                        */
        GFX_ESCAPE_KM_GUC_INTERNAL       = 0x001A,    /**< Escape code for Kernel Mode GuC use for internal calls within kernel mode    */
        GFX_ESCAPE_PSMI                  = 0x001B,    /**< Escape code used for Kernel PSMI logic                                       */
        GFX_ESCAPE_PERF_STATS            = 0x0064,    /**< Perf Stats for codec                                                         */
        GFX_ESCAPE_SW_DECRYPTION         = 0x0065,    /**< Escape Code for SW decryption                                                */
        GFX_ESCAPE_CHECK_PRESENT_DURATION_SUPPORT = 0x0066,  /**< Escape code to check if Present Duration supported and enabled           */
        GFX_ESCAPE_GET_DISPLAYINFO_ESCAPE = 0x0067,  /**< Escape Code for Idle monitor thread , to get display pipe info               */
        GFX_ESCAPE_VIRTUAL_DISPLAYS      = 0x0068,    /**< Escape Code for virtual Displays                                             */
        GFX_ESCAPE_SECURESPRITE_BANDWIDTH= 0x0069,    /**< Escape Code for securesprite bandwidth                                       */
        GFX_ESCAPE_MISC                  = 0x006A,    /**< Escape code for misc requests (Get/Set daemon/Enable/Disable wakelock )      */
        /// <summary>
        /// Implicit value is one past the last explicit member, so it becomes 0x006B; adding a code
        /// after GFX_ESCAPE_MISC without an explicit value shifts this bound.
        /// </summary>
        GFX_MAX_ESCAPE_CODES,                         /**< Maximum Escape codes supported for Gfx Driver.*/
    };
}

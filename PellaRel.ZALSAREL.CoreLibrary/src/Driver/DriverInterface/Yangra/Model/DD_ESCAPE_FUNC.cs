namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model
{
    /// <summary>
    /// Minor escape codes of the display escapes (major code 1). Values start at 0 and follow
    /// the order below, so a new code goes at the end.
    /// </summary>
    public enum DD_ESCAPE_FUNC : uint
    {
        DD_ESC_DETECT_DEVICE,
        DD_ESC_QUERY_MODE_TABLE,
        DD_ESC_GET_SET_COLLAGE_MODE,
        DD_ESC_GET_SET_VRR,
        DD_ESC_ROTATION_FOR_KVM,
        DD_ESC_GET_EDID,
        DD_ESC_SET_CUSTOM_SCALING,
        DD_ESC_CUSTOM_MODES,
        DD_ESC_QUERY_DISPLAY_DETAILS,
        DD_ESC_GET_VERSION,
        DD_ESC_GET_SET_GAMMA,
        DD_ESC_SET_CSC,
        DD_ESC_GET_SET_COLOR_MODEL,
        DD_ESC_GET_SET_NN_SCALING,
        DD_ESC_GET_SET_CAPPED_FPS,
        DD_ESC_GET_SET_SHARPNESS_FACTOR,
        DD_ESC_GET_SET_OVERRIDE_OUTPUT_FORMAT,
        DD_ESC_GET_SET_CUSTOM_AVI_INFO_FRAME,
        DD_ESC_POWER_CONSERVATION,
    }
}

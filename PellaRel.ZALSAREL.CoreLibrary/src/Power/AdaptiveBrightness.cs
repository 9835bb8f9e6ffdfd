using System;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;

namespace PellaRel.ZALSAREL.CoreLibrary.Power
{
    /// <summary>
    /// The operating system's adaptive display brightness setting of the active power scheme: set
    /// on AC and DC alike, read from AC.
    /// </summary>
    public static class AdaptiveBrightness
    {
        private static Guid GUID_VIDEO_SUBGROUP = new Guid("7516B95F-F776-4464-8C53-06167F40CC99");
        private static Guid GUID_VIDEO_ADAPTIVE_DISPLAY_BRIGHTNESS = new Guid("FBD9AA66-9553-4097-BA44-ED6E9D65EAB8");

        /// <summary>
        /// Success only when both the AC and the DC value were written.
        /// </summary>
        public static NativeMethods.NTStatus SetAdaptiveBrightness(bool enable)
        {
            try
            {
                Guid activeScheme = NativeMethods.GetActiveGuid();
                uint index = enable ? 1u : 0u;
                if (NativeMethods.PowerWriteACValueIndex(IntPtr.Zero, ref activeScheme, ref GUID_VIDEO_SUBGROUP, ref GUID_VIDEO_ADAPTIVE_DISPLAY_BRIGHTNESS, index) == 0
                    && NativeMethods.PowerWriteDCValueIndex(IntPtr.Zero, ref activeScheme, ref GUID_VIDEO_SUBGROUP, ref GUID_VIDEO_ADAPTIVE_DISPLAY_BRIGHTNESS, index) == 0)
                {
                    return NativeMethods.NTStatus.Success;
                }
                LoggingServices.Instance.WriteLine<CorePowerManager>("SetAdaptiveBrightness. Power scheme value not written", LogLevel.Error);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<CorePowerManager>("SetAdaptiveBrightness. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return NativeMethods.NTStatus.Unsuccessful;
        }

        /// <summary>
        /// False when the value cannot be read.
        /// </summary>
        public static bool GetAdaptiveBrightness()
        {
            uint index = 0;
            try
            {
                Guid activeScheme = NativeMethods.GetActiveGuid();
                NativeMethods.PowerReadACValueIndex(IntPtr.Zero, ref activeScheme, ref GUID_VIDEO_SUBGROUP, ref GUID_VIDEO_ADAPTIVE_DISPLAY_BRIGHTNESS, ref index);
            }
            catch (Exception e)
            {
                LoggingServices.Instance.WriteLine<CorePowerManager>("GetAdaptiveBrightness. Exception:" + e.Message + e.InnerException, LogLevel.Error);
            }
            return index != 0;
        }
    }
}

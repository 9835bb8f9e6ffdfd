/*
 * Result codes for custom mode operations, stored as unsigned values. Only the first code is set
 * explicitly, to zero, and each later member counts up from it by one.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public enum CustomModeError : uint
    {
        CUSTOMMODE_NO_ERROR = 0x00,
        CUSTOMMODE_INVALID_PARAMETER,
        CUSTOMMODE_STANDARD_CUSTOM_MODE_EXISTS,
        CUSTOMMODE_DETAILED_CUSTOM_MODE_EXISTS,
        CUSTOMMODE_NON_CUSTOM_MATCHING_MODE_EXISTS,
        CUSTOMMODE_INSUFFICIENT_MEMORY,
        CUSTOMMODE_UNSUPPORTED_REFRESH_RATE,
        CUSTOMMODE_UNSUPPORTED_TIMING,
        CUSTOMMODE_UNDEFINED_ERROR_CODE
    }
}

/*
 * Custom mode for one display, where modeType names which of the three embedded mode structs
 * applies; all three are always present in the struct.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct EscapeCustomMode
    {
        public int displayID;
        public CustomModeType modeType;
        public BasicCustomMode gen9BasicMode;
        public AdvancedCustomMode gen9AdvancedMode;
        public StandardCustomModeN gen11StandardMode;
    }

}

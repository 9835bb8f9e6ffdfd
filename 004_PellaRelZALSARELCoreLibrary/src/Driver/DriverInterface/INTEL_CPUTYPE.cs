/*
 * Numbers CPU types as explicit int values from 0 to 22, with no gaps or duplicates.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    public enum INTEL_CPUTYPE : int {
        /// <summary>
        /// The same kind can carry a different number in CUI_ESC_CPU_ID, for example CPU_ATOM is 9
        /// here and CUI_ESC_CPU_ATOM is 7 there, so convert between the two by name rather than by
        /// cast.
        /// </summary>
        CPU_UNDEFINED = 0,
        CPU_CORE_I3 = 1,
        CPU_CORE_I5 = 2,
        CPU_CORE_I7 = 3,
        CPU_PENTIUM = 4,
        CPU_CELERON = 5,
        CPU_CORE  = 6, //Metrics
        CPU_VPRO  = 7, //Metrics
        CPU_SUPER_SKU = 8,
        CPU_ATOM = 9, //Server/Desktop change
        CPU_CORE1 = 10,  // E3_CPU_COREX1
        CPU_CORE2  = 11,  // E3_CPU_COREX2
        CPU_WS  = 12,     // E3_CPU_WS
        CPU_SERVER = 13,  // E3_CPU_SERVER
        CPU_CORE_I5_I7    = 14,        // E3_CPU_COREI5_I7
        CPU_COREX1_4    = 15,  // E3_CPU_COREX1TO4
        CPU_ULX_PENTIUM = 16,
        CPU_MB_WORKSTATION = 17,
        CPU_DT_WORKSTATION = 18,
        CPU_M3 = 19,
        CPU_M5 = 20,
        CPU_M7 = 21,
        CPU_MEDIA_SERVER = 22
    }
}

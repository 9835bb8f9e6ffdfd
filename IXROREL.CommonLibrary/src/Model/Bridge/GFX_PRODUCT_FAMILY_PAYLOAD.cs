namespace IXROREL.CommonLibrary.Model.Bridge
{
    /// <summary>
    /// Members after IGFX_UNKNOWN are numbered by position, so inserting one shifts all later
    /// values up to IGFX_PVC.
    /// </summary>
    public enum GFX_PRODUCT_FAMILY_PAYLOAD
    {
        IGFX_UNKNOWN = 0,
        IGFX_GRANTSDALE_G, // Intel(R) 845G Extreme Graphics chipset 
        IGFX_ALVISO_G, // Intel(R) 915G/915GE Extreme Graphics chipset 
        IGFX_LAKEPORT_G, // Intel(R) 925X  Extreme Graphics chipset 
        IGFX_CALISTOGA_G, // Intel(R) 945 Extreme Graphics chipset 
        IGFX_BROADWATER_G, // Intel(R) 965 Extreme Graphics chipset 
        IGFX_CRESTLINE_G, // Workstation Intel 955 Express 
        IGFX_BEARLAKE_G, // Intel(R) G35 Express Chipset Family 
        IGFX_CANTIGA_G, // Intel(R) 946GZ Extreme Graphics chipset 
        IGFX_CEDARVIEW_G, // Intel(R) Atom Processor D4xx, D5xx, N4xx, N5xx 
        IGFX_EAGLELAKE_G, // Intel(R) Q35 Express Chipset Family Integrated Graphics Controller 
        IGFX_IRONLAKE_G, // Intel(R) Q45/Q43 Express Chipset, Intel(R) Q57 Express Chipset 
        IGFX_GT, // IronLake is the same as IGFX_GT 
        IGFX_IVYBRIDGE, // Intel(R) HD Graphics 4000-based chipsets 
        IGFX_HASWELL, // 4th gen HD Graphics chipsets product family
        IGFX_VALLEYVIEW, // BAY_TRAIL, Intel(R) ValleyView platforms
        IGFX_BROADWELL, // BroadWell, 5th generation Intel processor.
        IGFX_CHERRYVIEW, // 7th generation 64 Bit Pentium & Celeron;
        IGFX_SKYLAKE, // 2016 Skylake 6th Gen;
        IGFX_KABYLAKE, // 2016 Kaby Lake ULx Platform;
        IGFX_COFFEELAKE, // 2016 COFFEE Lake
        IGFX_WILLOWVIEW, // 2016 Android Cherry Trail, UP2
        IGFX_BROXTON, // 2016-08 Broxton,End of Production 2020-2-25
        IGFX_GEMINILAKE, // 2017 APL successor,World life end 2026-1-31, TCS Life end 2026-7-31
        IGFX_GLENVIEW, // 2017 Android Broxton, UP2
        IGFX_GOLDWATERLAKE, // Intel Next Unit of Computing (NUC)
        IGFX_CANNONLAKE, // Builds from UniversalGraphics26.13.0.0
        IGFX_CNX_G, // 2017 Arctic Sound-M CNX_G,World life end 2026-1-30, TCS Life end 2026-7-31
        IGFX_ICELAKE,
        IGFX_ICELAKE_LP,
        IGFX_LAKEFIELD,
        /*EKL or RKL : ULK/ULT*/
        IGFX_JASPERLAKE,
        /// <summary>
        /// An alias with the same value as IGFX_JASPERLAKE; IGFX_TIGERLAKE_LP continues counting
        /// from that shared value.
        /// </summary>
        IGFX_ELKHARTLAKE = IGFX_JASPERLAKE,
        IGFX_TIGERLAKE_LP,
        IGFX_TIGERLAKE_HP,
        /*FCL RYEFIELD RKL : Refresh of ICL 14nm UP3/UP4*/
        IGFX_RYEFIELD,
        IGFX_DG1,
        IGFX_ROCKETLAKE,
        IGFX_DG2,
        IGFX_LAKEFILED_R, // LKF refresh for hybrid product
        IGFX_ALDERLAKE_S,
        IGFX_ALDERLAKE_P,
        /// <summary>
        /// Pinned to 1271, so IGFX_MAX_PRODUCT is 1272.
        /// </summary>
        IGFX_PVC = 1271,
        IGFX_MAX_PRODUCT,
        IGFX_GENNEXT = 0x7FFFFFFE,
        /// <summary>
        /// 0x7FFFFFFF, the largest int value.
        /// </summary>
        PRODUCT_FAMILY_FORCE_ULONG = 0x7FFFFFFF // Forces the enumerator to compile to 32-bits.
    }
}

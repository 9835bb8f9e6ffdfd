/*
 * Numbers graphics product families as uint values, mostly set explicitly, with one alias and two
 * members whose values follow from the member before them.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface
{
    public enum GFX_PRODUCT_FAMILY : uint
    {
        //
        // Legacy
        //
        IGFX_UNKNOWN                = 0,
        IGFX_GRANTSDALE_G           = 1,
        IGFX_ALVISO_G               = 2,
        IGFX_LAKEPORT_G             = 3,
        IGFX_CALISTOGA_G            = 4,
        IGFX_BROADWATER_G           = 5,
        IGFX_CRESTLINE_G            = 6,
        IGFX_BEARLAKE_G             = 7,
        IGFX_CANTIGA_G              = 8,
        IGFX_CEDARVIEW_G            = 9,
        IGFX_EAGLELAKE_G            = 10,
        IGFX_IRONLAKE_G             = 11,
        IGFX_GT                     = 12,
        IGFX_IVYBRIDGE              = 13,
        IGFX_HASWELL                = 14,
        IGFX_VALLEYVIEW             = 15,
        IGFX_BROADWELL              = 16,
        IGFX_CHERRYVIEW             = 17,
        IGFX_SKYLAKE                = 18,
        IGFX_KABYLAKE               = 19,
        IGFX_COFFEELAKE             = 20,
        IGFX_WILLOWVIEW             = 21,
        IGFX_BROXTON                = 22,
        IGFX_GEMINILAKE             = 23,
        IGFX_GLENVIEW               = 24,
        IGFX_GOLDWATERLAKE          = 25,
        IGFX_CANNONLAKE             = 26,
        IGFX_CNX_G                  = 27,
        IGFX_ICELAKE                = 28,
        IGFX_ICELAKE_LP             = 29,
        IGFX_LAKEFIELD              = 30,
        IGFX_JASPERLAKE             = 31,
        /// <summary>
        /// Shares the value 31 with IGFX_JASPERLAKE, so turning 31 back into a name cannot tell the
        /// two apart, and a switch cannot list both as separate cases.
        /// </summary>
        IGFX_ELKHARTLAKE            = IGFX_JASPERLAKE, //IATT
        IGFX_TIGERLAKE_LP           = 32,
        IGFX_TIGERLAKE_HP           = 33,
        IGFX_RYEFIELD               = 34,
        IGFX_DG1                    = 35,
        IGFX_ROCKETLAKE             = 36,
        IGFX_37                     = 37,
        IGFX_38                     = 38,
        IGFX_39                     = 39,
        IGFX_40                     = 40,
        IGFX_41                     = 41,
        IGFX_42                     = 42,
        IGFX_43                     = 43,
        IGFX_1271                   = 1271,    //Value 1271 for ease of access to Alchemist
        /// <summary>
        /// Implicit, so it is 1272, one past IGFX_1271, and not a count of members.
        /// </summary>
        IGFX_MAX_PRODUCT,

        /// <summary>
        /// Set explicitly, and PRODUCT_FAMILY_FORCE_ULONG below is 0x7FFFFFFF, the largest positive
        /// 32-bit signed value, so both also fit in an int.
        /// </summary>
        IGFX_GENNEXT                = 0x7FFFFFFE,
        PRODUCT_FAMILY_FORCE_ULONG  = 0x7FFFFFFF,
    };
}

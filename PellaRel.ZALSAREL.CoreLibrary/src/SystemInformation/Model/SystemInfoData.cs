/*
 * Holds a fixed lookup table of processor model strings and plain data types that describe the
 * platform, its memory and localized text. PlatformsDict is built once, when the static class's
 * fields are first touched. The nested types have no behaviour; they are property bags that other
 * code fills and reads. Those marked [Serializable] can go through serializers that honour that
 * attribute, and every string and list property in them starts out null.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;

using System;
using System.Collections.Generic;

/// <summary>
/// CPU IGCC supported platforms
/// </summary>
public static class SystemInfoData
{
    /// <summary>
    /// Every entry maps to true, so only whether a key is present carries meaning. Keys are
    /// lowercase with no spaces or hyphens, and the default comparer is ordinal and case-sensitive,
    /// so a lookup string must be reduced to that exact form first. A duplicate key makes the
    /// initializer throw, and every later access to PlatformsDict then fails with
    /// TypeInitializationException. The field is readonly, but the dictionary is public and can
    /// still be changed at run time.
    /// </summary>
    public static readonly Dictionary<string, bool> PlatformsDict = new()
    {
        {"i54200u", true},
        {"i74558u", true},
        {"i74950hq", true},
        {"i55300u", true},
        {"i75557u", true},
        {"i75950hq", true},
        {"i76500u", true},
        {"i56287u", true},
        {"i76770hq", true},
        {"i76560u", true},

        {"i35020u", true},
        {"i35015u", true},
        {"i34170t", true},
        {"i34370t", true},
        {"i34170", true},
        {"i35010u", true},
        {"i35005u", true},
        {"i34370", true},
        {"i34360t", true},
        {"i34160t", true},
        {"i34160", true},
        {"i34360", true},
        {"i34350t", true},
        {"i34350", true},
        {"i34150t", true},
        {"i34150", true},
        {"i34025u", true},
        {"i34030u", true},
        {"i34120u", true},
        {"i34110m", true},
        {"i34340", true},
        {"i34330t", true},
        {"i34330", true},
        {"i34130t", true},
        {"i34130", true},
        {"i34100m", true},
        {"i34005u", true},
        {"i34000m", true},
        {"i34100u", true},
        {"i34010u", true},

        {"m5y10c", true},
        {"m5y71", true},
        {"m5y51", true},
        {"m5y31", true},
        {"m5y10", true},
        {"m5y10a", true},
        {"m5y70", true},
        {"m37y32", true},
        {"i57y57", true},
        {"i57y54", true},
        {"m37y30", true},
        {"i77y75", true},
        {"i56198du", true},
        {"i76498du", true},
        {"i36098p", true},
        {"i56402p", true},
        {"m56y54", true},
        {"m76y75", true},
        {"m36y30", true},
        {"m56y57", true},

        {"i74650u", true},
        {"i74550u", true},
        {"i54260u", true},
        {"i54360u", true},
        {"i54350u", true},
        {"i54250u", true},
        {"i74510u", true},
        {"i74600u", true},
        {"i74500u", true},
        {"i54210u", true},
        {"i54310u", true},
        {"i54300u", true},
        {"i34158u", true},
        {"i35157u", true},
        {"i75650u", true},
        {"i75550u", true},
        {"i55350u", true},
        {"i55250u", true},
        {"i75700hq", true},
        {"i75600u", true},
        {"i75500u", true},
        {"i55200u", true},
        {"i54430", true},
        {"i74700mq", true},
        {"i74700hq", true},
        {"i74702hq", true},
        {"i74702mq", true},
        {"i74800mq", true},
        {"i74900mq", true},
        {"i54430s", true},
        {"i54570", true},
        {"i54570s", true},
        {"i54570t", true},
        {"i54670", true},
        {"i54670k", true},
        {"i54670s", true},
        {"i54670t", true},
        {"i74765t", true},
        {"i74770", true},
        {"i74770k", true},
        {"i74770s", true},
        {"i74770t", true},
        {"i54258u", true},
        {"i54288u", true},
        {"i54200h", true},
        {"i54440", true},
        {"i54440s", true},
        {"i54300m", true},
        {"i54200m", true},
        {"i74600m", true},
        {"i54330m", true},
        {"i74771", true},
        {"i74810mq", true},
        {"i74910mq", true},
        {"i54340m", true},
        {"i74610m", true},
        {"i54310m", true},
        {"i74710hq", true},
        {"i74710mq", true},
        {"i74712hq", true},
        {"i74712mq", true},
        {"i54210m", true},
        {"i54460t", true},
        {"i54590t", true},
        {"i74790", true},
        {"i74790s", true},
        {"i74790t", true},
        {"i54690", true},
        {"i54690s", true},
        {"i54690t", true},
        {"i74785t", true},
        {"i54590", true},
        {"i54590s", true},
        {"i54460", true},
        {"i54460s", true},
        {"i74790k", true},
        {"i54690k", true},
        {"i54210h", true},
        {"i74578u", true},
        {"i54308u", true},
        {"i54278u", true},
        {"i55257u", true},
        {"i55287u", true},
        {"i74720hq", true},
        {"i74722hq", true},
        {"i36100u", true},
        {"i36300t", true},
        {"i36100", true},
        {"i36300", true},
        {"i36320", true},
        {"i36100t", true},
        {"i36100h", true},
        {"i36100te", true},
        {"i36100e", true},
        {"i36102e", true},
        {"i37100u", true},
        {"i36006u", true},
        {"i37102e", true},
        {"i37100h", true},
        {"i37100e", true},
        {"i37300t", true},
        {"i37300", true},
        {"i37320", true},
        {"i37100t", true},
        {"i37350k", true},
        {"i37130u", true},

        {"i56600k", true},
        {"i76700k", true},
        {"i56500t", true},
        {"i56500", true},
        {"i56400", true},
        {"i56400t", true},
        {"i56600", true},
        {"i56600t", true},
        {"i76700", true},
        {"i76700t", true},
        {"i56300u", true},
        {"i76600u", true},
        {"i56200u", true},
        {"i56300hq", true},
        {"i56440hq", true},
        {"i76700hq", true},
        {"i76820hk", true},
        {"i76820hq", true},
        {"i76920hq", true},
        {"e31505mv5", true},
        {"e31535mv5", true},
        {"i56500te", true},
        {"i76700te", true},
        {"i56440eq", true},
        {"i76820eq", true},
        {"i76822eq", true},
        {"i56442eq", true},
        {"e31505lv5", true},
        {"e31225v5", true},
        {"e31235lv5", true},
        {"e31245v5", true},
        {"e31275v5", true},
        {"e31268lv5", true},

        {"i57200u", true},
        {"i77500u", true},
        {"i57500t", true},
        {"i77700t", true},
        {"i57500", true},
        {"i77820eq", true},
        {"i77700", true},
        {"i77700k", true},
        {"i57600k", true},
        {"i57400", true},
        {"i57600", true},
        {"i57600t", true},
        {"i57400t", true},
        {"i77700hq", true},
        {"i37100", true},
        {"i57300hq", true},
        {"i57440hq", true},
        {"i77920hq", true},
        {"e31505mv6", true},
        {"i77820hk", true},
        {"i77600u", true},
        {"e31535mv6", true},
        {"i57300u", true},
        {"i77820hq", true},
        {"i57440eq", true},
        {"i57442eq", true},
        {"e31505lv6", true},
        {"e31205v6", true},
        {"e31245v6", true},
        {"e31225v6", true},
        {"e31275v6", true},
        {"e31501mv6", true},
        {"e31501lv6", true},
        {"e31285v6", true},

        {"i78550u", true},
        {"i58250u", true},
        {"i78650u", true},
        {"i58350u", true},

        {"i54570r", true},
        {"i54670r", true},
        {"i74770r", true},
        {"i74850hq", true},
        {"i74750hq", true},
        {"i74960hq", true},
        {"i74860hq", true},
        {"i74760hq", true},
        {"i74980hq", true},
        {"i74870hq", true},
        {"i74770hq", true},

        {"i36167u", true},
        {"i56360u", true},
        {"i56260u", true},
        {"i76650u", true},
        {"i76660u", true},

        {"i36157u", true},
        {"i57360u", true},
        {"i77660u", true},
        {"i57260u", true},
        {"i77560u", true},
        {"i37167u", true},

        {"i55350h", true},

        {"i55575r", true},
        {"i55675r", true},
        {"i75750hq", true},
        {"i75775r", true},
        {"i75850hq", true},
        {"i75775c", true},
        {"i55675c", true},

        {"i76567u", true},
        {"i56267u", true},
        {"e31558lv5", true},
        {"i57267u", true},
        {"i57287u", true},
        {"i77567u", true},
        {"i56350hq", true},
        {"i76970hq", true},
        {"i76870hq", true},
        {"e31575mv5", true},
        {"e31515mv5", true},
        {"e31545mv5", true},
        {"i56585r", true},
        {"i56685r", true},
        {"i76785r", true},
        {"e31585lv5", true},
        {"e31585v5", true},
        {"e31578lv5", true},

        {"i78700k", true},
        {"i58600k", true},
        {"i78700", true},
        {"i58400", true},
        {"i38100", true},
        {"i38350k", true},

        {"i58305g", true},
        {"i78705g", true},
        {"i78706g", true},
        {"i78709g", true},
        {"i78809g", true},
        {"i58600", true},
        {"i58500", true},
        {"i38300", true},
        {"i78700t", true},
        {"i58600t", true},
        {"i58500t", true},
        {"i58400t", true},
        {"i38300t", true},
        {"i38100t", true},
        {"i78700b", true},
        {"i58500b", true},
        {"i58400b", true},
        {"i37101te", true},
        {"i37101e", true},
        {"i38130u", true},
        {"i37020u", true},
        {"e2186m", true},
        {"e2176m", true},
        {"i58300h", true},
        {"i58400h", true},
        {"i78850h", true},
        {"i98950hk", true},
        {"i78750h", true},
        {"i58259u", true},
        {"i38109u", true},
        {"i78559u", true},
        {"i58269u", true},
        {"i38100h", true},
        {"i38145u", true},
        {"i58265u", true},
        {"i78565u", true},
        {"i78086k", true},
        {"e2124g", true},
        {"e2186g", true},
        {"e2176g", true},
        {"e2144g", true},
        {"e2126g", true},
        {"e2174g", true},
        {"e2146g", true},
        {"e2104g", true},

        {"i59600k", true},
        {"i79700k", true},
        {"i99900k", true},
    };

    /// <summary>
    /// Wraps a single CoreFamily value in a sealed reference type, so it can be passed and updated
    /// as an object. Unlike the types below it, it is not marked [Serializable].
    /// </summary>
    public sealed class CoreFamilyInfo
    {
        public CoreFamily CoreFamily { set; get; }
    }
    /// <summary>
    /// All five strings are independent and nullable. Nothing here checks that they are set or how
    /// they are formatted, so readers must handle null.
    /// </summary>
    [Serializable]
    public class PlatformPayload
    {
        public string? AppFolder { set; get; }
        public string? LocalizedGB { set; get; }
        public string? LocalizedMB { set; get; }
        public string? LocalizedDisplayName { set; get; }
        public string? LocalizedMHz { set; get; }
    }
    /// <summary>
    /// One record per memory entry. Every field, Speed and Rank included, is kept as text, so a
    /// numeric comparison needs the reader to parse it, and an unset field is null rather than
    /// empty.
    /// </summary>
    [Serializable]
    public class PlatformMemoryPayloadData
    {
        public string? MemoryType { set; get; }
        public string? FormFactor { set; get; }
        public string? TypeDetail { set; get; }
        public string? Speed { set; get; }
        public string? Rank { set; get; }
    }
    /// <summary>
    /// [Serializable] here covers the wrapper; the list elements can be serialized too because
    /// PlatformMemoryPayloadData carries the attribute as well.
    /// </summary>
    [Serializable]
    public class PlatformMemoryPayloads
    {
        /// <summary>
        /// Defaults to null, not to an empty list, so code that iterates MemoryPayloads must
        /// null-check first. An empty list and a missing list are different states.
        /// </summary>
        public List<PlatformMemoryPayloadData>? MemoryPayloads { set; get; } = null;
    }
    /// <summary>
    /// Sealed, flat record of system details. Its non-string members are the two CoreFamily
    /// properties, the two mobile flags, SupportedVideoFeatures and HasIntelAdapter. The bools and
    /// the uint start at false and 0 until set.
    /// </summary>
    [Serializable]
    public sealed class PlatformInfo
    {
        /// <summary>
        /// CoreFamily and GenCoreFamily are separate properties of the same type. Nothing here
        /// keeps them in step, so each must be set on its own.
        /// </summary>
        public CoreFamily CoreFamily { set; get; }
        /// <summary>
        /// OS name, version and language are free text, and nothing here ties them to one another.
        /// </summary>
        public string? OSName { set; get; }
        public string? OSVersion { set; get; }
        public string? OSCurrentLanguage { set; get; }
        public string? SysProcessor { set; get; }
        public string? SysProcessorSpeed { set; get; }
        /// <summary>
        /// Core count and speed are strings, not numbers, so they keep whatever format the code
        /// that fills them supplied.
        /// </summary>
        public string? SysProcessorCoreCount { set; get; }
        public string? SysProcessorMfgr { set; get; }
        public string? SysMemory { set; get; }
        public string? SysType { set; get; }
        public string? SysHardDisk { set; get; }
        /// <summary>
        /// SysIsMobile and DrvIsMobile are independent flags, both false by default, and they can
        /// disagree when filled from different sources.
        /// </summary>
        public bool SysIsMobile { set; get; }
        public string? BoardManufacturer { set; get; }
        public string? BoardSerialNumber { set; get; }
        public string? BoardProductInfo { set; get; }
        public string? GfxVideoBIOS { set; get; }
        /// <summary>
        /// Vendor, device and revision IDs are held as text. Comparing them with numeric IDs needs
        /// parsing, and their number base is whatever the filling code wrote.
        /// </summary>
        public string? GfxVendorID { set; get; }
        public string? GfxDeviceID { set; get; }
        public string? GfxRevisionID { set; get; }
        public string? GfxGOPVersion { set; get; }
        public string? GfxName { set; get; }
        public string? GfxDriverVersion { set; get; }
        public string? GfxDriverDate { set; get; }
        public string? GfxDirectXVersion { set; get; }
        public string? GfxShaderVersion { set; get; }
        public string? GfxOpenGLVersion { set; get; }
        public string? GfxOpenCLVersion { set; get; }
        public string? GfxVulkanVersion { set; get; }
        /// <summary>
        /// Memory size and frequency are text as well, so any unit in them is part of the string.
        /// </summary>
        public string? GfxMemorySize { set; get; }
        public string? GfxMhzFreq { set; get; }
        public CoreFamily GenCoreFamily { set; get; }
        public string? DrvPlatformType { set; get; }
        public string? DrvChipsetSKUName { set; get; }
        public string? DrvProcessorType { set; get; }
        public bool DrvIsMobile { set; get; }
        public string? DispMonitor { set; get; }
        /// <summary>
        /// A plain uint with no flags type attached here. Its meaning comes only from the code that
        /// sets and reads it, and it is 0 until set.
        /// </summary>
        public uint SupportedVideoFeatures { set; get; }
        /// <summary>
        /// Defaults to false, so an instance created without filling this property reports no such
        /// adapter.
        /// </summary>
        public bool HasIntelAdapter { set; get; }
    }
}

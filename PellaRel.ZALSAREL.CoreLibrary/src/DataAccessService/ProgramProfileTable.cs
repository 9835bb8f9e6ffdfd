/*
 * Maps one program's graphics settings profile to a LiteDB document, storing each property under
 * the field name in its BsonField attribute. The enum-typed properties come from D3D.Model or, for
 * ProfileType, SettingsProfileType.
 */
using LiteDB;
using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.DataAccessService
{
    public class ProgramProfileTable
    {
        /// <summary>
        /// The stored name is ProfileId, not the property name; changing any BsonField string stops
        /// fields in existing documents from being read into these properties.
        /// </summary>
        [BsonField("ProfileId")]
        public int Id { get; set; }
        [BsonField("ProfileName")]
        public string ProfileName { get; set; }
        [BsonField("ProgramId")]
        public int ProgramId { get; set; }
        [BsonField("ProfileType")]
        public SettingsProfileType ProfileType { get; set; }
        [BsonField("GameName")]
        public string GameName { get; set; }
        /// <summary>
        /// Stored as an int, not a bool, like IsInitial, FramePacing and AdaptiveTessellation;
        /// callers decide which values count as set.
        /// </summary>
        [BsonField("IsActive")]
        public int IsActive { get; set; }
        [BsonField("AntiAliasing")]
        public AntiAliasing AntiAliasing { get; set; }
        [BsonField("AntiAliasingType")]
        public AntiAliasingTypes AntiAliasingType { get; set; }
        [BsonField("AntiAliasingSamplingLevel")]
        public int AntiAliasingSamplingLevel { get; set; }
        [BsonField("AnisotropicFiltering")]
        public AnisotropicFiltering AnisotropicFiltering { get; set; }
        [BsonField("AnisotropicFilteringLevel")]
        public AnisotropicFilterLevel AnisotropicFilteringLevel { get; set; }
        [BsonField("TextureFilteringMode")]
        public TextureFilterMode TextureFilteringMode { get; set; }
        [BsonField("AdaptiveTessellation")]
        public int AdaptiveTessellation { get; set; }
        [BsonField("VerticalSync")]
        public VerticalSync VerticalSync { get; set; }
        [BsonField("FramePacing")]
        public int FramePacing { get; set; }
        [BsonField("ImageSharpeningLevel")]
        public int ImageSharpeningLevel { get; set; }
        [BsonField("ImageSharpeningMode")]
        public SharpeningFilterMode ImageSharpeningMode { get; set; }
        /// <summary>
        /// Dates are kept as strings, so sorting or comparing them depends on the format callers
        /// write.
        /// </summary>
        [BsonField("ModifiedDate")]
        public string ModifiedDate { get; set; }
        [BsonField("IsInitial")]
        public int IsInitial { get; set; }
        [BsonField("ExecutableLocation")]
        public string ExecutableLocation { get; set; }
        [BsonField("CreatedDate")]
        public string CreatedDate { get; set; }
    }
}

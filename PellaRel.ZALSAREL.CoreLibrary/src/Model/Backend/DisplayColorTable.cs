/*
 * Holds one display's color profile settings as a LiteDB document. Each BsonField attribute pins
 * the stored key to its string, so renaming a property keeps existing documents readable. Changing
 * an attribute string would not keep them readable.
 */
using LiteDB;

namespace PellaRel.ZALSAREL.CoreLibrary.Model.Backend
{
    public class DisplayColorTable
    {
        [BsonField("Id")]
        public int Id { get; set; }
        [BsonField("Name")]
        public string Name { get; set; }
        [BsonField("MonitorName")]
        public string MonitorName { get; set; }
        /// <summary>
        /// Flags such as this one are stored as int rather than bool, so readers must test their
        /// numeric value.
        /// </summary>
        [BsonField("IsBrightnessAllActive")]
        public int IsBrightnessAllActive { get; set; } 
        [BsonField("ProfileId")]
        public int ProfileId { get; set; }
        [BsonField("IsActive")]
        public int IsActive { get; set; }
        [BsonField("IsContrastAllActive")]
        public int IsContrastAllActive { get; set; } 
        [BsonField("SubType")]
        public int SubType { get; set; }
        [BsonField("ProfileName")]
        public string ProfileName { get; set; }
        [BsonField("IsDefault")]
        public int IsDefault { get; set; }
        [BsonField("DisplayId")]
        public int DisplayId { get; set; }
        /// <summary>
        /// Color adjustments are single-precision floats.
        /// </summary>
        [BsonField("ColorBrightness")]
        public float ColorBrightness { get; set; }
        [BsonField("ColorContrast")]
        public float ColorContrast { get; set; }
        [BsonField("ColorHue")]
        public float ColorHue { get; set; }
        [BsonField("ColorSaturation")]
        public float ColorSaturation { get; set; }
        [BsonField("ColorAccuracy_Value")]
        public float ColorAccuracy_Value { get; set; }
        /// <summary>
        /// Unlike the int flags above, HasChanged is a real bool.
        /// </summary>
        [BsonField("HasChanged")]
        public bool HasChanged { get; set; }
        [BsonField("Value")]
        public float Value { get; set; }
    }
}

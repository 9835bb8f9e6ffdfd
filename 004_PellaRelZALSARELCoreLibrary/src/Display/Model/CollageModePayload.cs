/*
 * Serializable state for collage mode. CollageModePayload holds availability, orientation, enabled
 * and bezel-applying flags plus a BezelInfo, which its constructor creates so the property starts
 * non-null. BezelInfo keeps a value and a maximum for each of the four edges. BezelValue0,
 * BezelValue1 and their Max forms are aliases that read and write BezelLeft, BezelTop and their
 * maximums, so each alias shares storage with its edge property.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class CollageModePayload : System.Object
    {
        public CollageModePayload(bool bEnable)
            : base()
        {
            Enabled = bEnable;
            // Created here so callers can set bezel fields right after construction; the public
            // setter can still replace it with null later.
            BezelInfo = new BezelInfo();
        }

        public bool Available { get; set; }

        public bool VerticalCollage { get; set; }

        public bool Enabled { get; set; }
        public bool IsApplyingBezel { get; set; }
        public BezelInfo BezelInfo { get; set; }
    }

    /// <summary>
    /// Marked Serializable, like its container CollageModePayload, so binary serialization of
    /// a payload holding a BezelInfo succeeds.
    /// </summary>
    [System.Serializable]
    public sealed class BezelInfo : System.Object
    {
        public bool BezelEnabled { get; set; }
        public bool UsesMaxValues { get; set; }

        /// <summary>
        /// Alias for BezelLeft with no storage of its own: setting BezelValue0 to 5 makes BezelLeft
        /// read 5, and the reverse also holds.
        /// </summary>
        public int BezelValue0
        {
            get
            {
                return BezelLeft;
            }
            set
            {
                BezelLeft = value;
            }
        }

        public int BezelValue1
        {
            get
            {
                return BezelTop;
            }
            set
            {
                BezelTop = value;
            }
        }

        /// <summary>
        /// Alias for BezelLeftMax; BezelValue1Max likewise maps to BezelTopMax.
        /// </summary>
        public int BezelValue0Max
        {
            get
            {
                return BezelLeftMax;
            }
            set
            {
                BezelLeftMax = value;
            }
        }

        public int BezelValue1Max
        {
            get
            {
                return BezelTopMax;
            }
            set
            {
                BezelTopMax = value;
            }
        }

        /// <summary>
        /// Only these eight auto-properties have backing fields, so field-based serialization
        /// stores these values and never the aliases above.
        /// </summary>
        public int BezelLeft { get; set; }
        public int BezelLeftMax { get; set; }

        public int BezelTop { get; set; }
        public int BezelTopMax { get; set; }

        public int BezelRight { get; set; }
        public int BezelRightMax { get; set; }

        public int BezelBottom { get; set; }
        public int BezelBottomMax { get; set; }
    }
}

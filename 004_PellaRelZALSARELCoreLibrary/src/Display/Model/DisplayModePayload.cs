/*
 * Serializable description of one display mode: resolution, refresh rate and its label, rotation,
 * scaling, flags, and booleans marking portrait, custom, interlaced and recommended modes.
 */
using System;
using System.Globalization;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [System.Serializable]
    public sealed class DisplayModePayload
    {
        public string DeviceName { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int RefreshRate { get; set; }

        public string RefreshRateLabel { get; set; }

        public DCRotation Orientation { get; set; }

        public DCScaling Scaling { get; set; }

        public int DisplayFlags { get; set; }

        public bool PortraitMode { get; set; }

        public ScalingType SupportedScaling { get; set; }

        public bool IsCustom { get; set; }

        public bool Interlaced { get; set; }

        public bool IsRecommended { get; set; }

        public override string ToString()
        {
            // Gives only the resolution: Width 1920 and Height 1080 yield "1920 x 1080". The
            // invariant culture keeps the text independent of the current culture.
            return Width.ToString(CultureInfo.InvariantCulture) + " x " + Height.ToString(CultureInfo.InvariantCulture);
        }
    }
}

/*
 * Scaling option flags; MaintainDisplayScaling takes 0x40, which leaves 0x10 and 0x20 unassigned.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    [Flags]
    public enum ScalingType : int
    {
        NotSupported = 0x00,
        CenterImage = 0x01,
        ScaleFullScreen = 0x02,
        MaintainAspectRatio = 0x04,
        CustomizeAspectRatio = 0x08,
        MaintainDisplayScaling = 0x40,
    }
}

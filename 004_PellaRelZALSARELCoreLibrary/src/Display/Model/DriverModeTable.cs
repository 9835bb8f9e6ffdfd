/*
 * Driver mode list for one display ID, with a validity flag and custom modes.
 */
using System.Collections.Generic;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{
    public struct DriverModeTable
    {
        public int displayID;
        public List<DriverModeInfo> ModeTable;
        public bool validModes;
        public GCPCustomMode customModes;
    }
}

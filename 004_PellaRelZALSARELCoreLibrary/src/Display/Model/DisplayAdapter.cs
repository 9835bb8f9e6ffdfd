/*
 * Per-display record that combines identity (UID, target ID, adapter LUID, OS device name and
 * hardware IDs) with position, path info, operation mode, color and connector features, modes and
 * flags. Because it is a struct, assignment copies it, but ModeTable and the list inside
 * driverModes are references, so copies share those lists. Any other field changed on a local copy
 * must be written back to wherever the record is stored.
 */
using System.Collections.Generic;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Model.Backend;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;

namespace PellaRel.ZALSAREL.CoreLibrary.Display.Model
{    
    public struct DisplayAdapter
    {
        public uint deviceIndex;
        public int displayUID;
        public int targetID;
        public LUID adapterID;
        public string OSDeviceName;
        public string HWVendorID;
        public string HWDeviceID;
        public string HWRevisionID;
        public string monitorName;
        public int priorityOrder;
        public bool Primary;
        public bool Removable;
        public bool Miracast;
        public bool Active;
        public int xPos;
        public int yPos;
        public DCPathInfo pathInfo;
        public DisplayOperationMode OpMode;
        public DCVideoOutputTechnology monitorType;
        public DisplayColorFeatureData displayColor;
        public ConnectorFeatures monitorFeatures;
        public List<DisplayMode> ModeTable;
        public DisplayMode CurrentMode;
        public DisplayMode OptimalMode;
        public CoreFamily GenCore;
        public bool intelAdapter;
        public DriverModeTable driverModes;
        public CollageModePayload collageMode;
        public bool disableRotation;
        public Sharpness Sharpness;
        public bool InternalPortrait;
        public bool UseControlAPI;
    }
}

/*
 * Tests that escape structs turn into their marshalled bytes and back, that the escape layer finds
 * one adapter whose driver answers a system-information query, that the HDMI query succeeds for a
 * non-HDMI panel, and that pinned-mode info gets its dot clock from the mode's timing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using static PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model.DisplayDataYangra;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Escapes travel to the driver as the marshalled bytes of their structs and come back the
    /// same way.
    /// </summary>
    public class DriverInterfaceTests
    {
        [Fact]
        public void StructTurnsIntoItsBytesAndBack()
        {
            GFX_ESCAPE_HEADER header = new GFX_ESCAPE_HEADER { usEscapeVersion = 2, usFileVersion = 1, ulMajorEscapeCode = 0x12345678, uiMinorEscapeCode = 7 };

            byte[] bytes = DriverInterface<GFX_ESCAPE_HEADER>.GetByteArray(header);

            // The expected bytes start with four zeros, then each set field in little-endian
            // order: 2 and 1 as two bytes each, 0x12345678 as 78 56 34 12, and 7 as four bytes,
            // sixteen bytes in all.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 2, 0, 1, 0, 0x78, 0x56, 0x34, 0x12, 7, 0, 0, 0 }, bytes);
            // Reading the same bytes back must give a struct equal field by field to the one
            // written.
            Assert.Equal(header, DriverInterface<GFX_ESCAPE_HEADER>.GetStructure(bytes));
            // Too few bytes read as the all-zero struct.
            Assert.Equal(default, DriverInterface<GFX_ESCAPE_HEADER>.GetStructure(new byte[3]));
        }

        [Fact]
        public void EscapeCallFindsTheAdapterAndItsDriverAnswers()
        {
            EscapeCall escapeCall = new EscapeCall();

            // Assert.Single fails unless exactly one adapter is found, and it returns that adapter
            // for the checks below.
            GraphicsAdapterInfoPayload adapter = Assert.Single(escapeCall.GetGraphicsAdapters());
            GCPSystemInformation systemInformation = new GCPSystemInformation();

            Assert.True(adapter.bIntelAdapter);
            Assert.False(string.IsNullOrEmpty(adapter.AdapterName));
            // The call fills systemInformation by ref, and the last check requires the family
            // derived from it to match the adapter's own GenCoreFamily.
            Assert.Equal(NativeMethods.NTStatus.Success, escapeCall.GetSystemInformation(adapter.AdapterID, ref systemInformation));
            Assert.NotEqual(CoreFamily.GenUnknown, adapter.GenCoreFamily);
            Assert.Equal(adapter.GenCoreFamily, escapeCall.GetCoreFamily(systemInformation));
        }

        [Fact]
        public void APanelOnAnotherPortIsNotHDMI()
        {
            // The simulated panel's port type, as the legacy driver answers it, is the analog port.
            HDMIData hdmi = JsonConvert.DeserializeObject<HDMIData>(new EscapeCall().GetEscapeInterface(0x1100).GetDisplayHDMIInfo(0x1100));

            // The query itself reports success; only its answer says that no HDMI is present.
            Assert.True(hdmi.Success);
            Assert.Equal(HDMIConstants.HDMI_NOTPRESENT, hdmi.HDMIConstants);
        }

        [Fact]
        public void APinnedModesDotClockIsItsTotalSizeTimesItsRefreshRate()
        {
            PinnedDisplay other = new PinnedDisplay { displayID = 2 };
            other.CurrentMode.RefreshRate = 60;
            other.CurrentMode.PinnedModeInfo.targetMode.targetVideoSignalInfo.totalSize.cx = 2200;
            other.CurrentMode.PinnedModeInfo.targetMode.targetVideoSignalInfo.totalSize.cy = 1125;
            // The table gets eight empty slots, and only slot 0 is checked.
            DD_CUI_ESC_QUERY_MODE_TABLE_ARGS modeTable = new DD_CUI_ESC_QUERY_MODE_TABLE_ARGS { ModeInfo = new DD_CUI_ESC_PINNED_MODE_INFO[8] };

            new EscapeCallYangra(default).GetPinModeInfo(ref modeTable, new DriverModeTable { displayID = 1 }, new List<PinnedDisplay> { other, new PinnedDisplay { displayID = 1 } });

            // 2200 × 1125 × 60 = 148,500,000, built from the timing set on the first display in
            // the list.
            Assert.Equal(2200u * 1125u * 60u, modeTable.ModeInfo[0].TgtMode.DotClock);
        }
    }
}

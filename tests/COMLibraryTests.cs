/*
 * Tests drive the COM library's display, system, power and D3D handlers the way a caller does. A
 * call passes a GUID string and the bytes of an input struct packed by
 * DriverInterface<T>.GetByteArray, and the test unpacks the returned bytes with GetStructure and
 * checks the out error code. The Get and Set helpers wrap that round trip for the display handler,
 * so most display tests only build one input struct and read one result struct. Several tests
 * write state (YCbCr, saved game settings, a registry profile) and then read it back in the same
 * test, so the read must come after the write.
 */
using System;
using Newtonsoft.Json;
using System.Linq;
using System.Threading.Tasks;
using PellaRel.ZALSAREL.COMLibrary;
using PellaRel.ZALSAREL.COMLibrary.D3D;
using PellaRel.ZALSAREL.COMLibrary.Display;
using PellaRel.ZALSAREL.COMLibrary.Power;
using PellaRel.ZALSAREL.COMLibrary.System;
using PellaRel.ZALSAREL.CoreLibrary.D3D;
using PellaRel.ZALSAREL.CoreLibrary.D3D.Model;
using PellaRel.ZALSAREL.CoreLibrary.D3D.SDK.Model;
using PellaRel.ZALSAREL.CoreLibrary.Display.EDID;
using PellaRel.ZALSAREL.CoreLibrary.Display.Manager;
using PellaRel.ZALSAREL.CoreLibrary.Display.Model;
using PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Yangra.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.SDK.Model;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The COM library's handlers, called as the calling program calls them: a GUID and packed
    /// input bytes in, packed result bytes and an error code out, answered by the simulated
    /// adapter and its one panel (display id 0x1100).
    /// </summary>
    public class COMLibraryTests
    {
        /// <summary>
        /// The display id the tests expect for the simulated panel, used both as the DisplayUID
        /// sent in set inputs and as the id compared against what the handlers return.
        /// </summary>
        private const int PanelId = 0x1100;
        /// <summary>
        /// Each string selects one display operation. UnknownGuidGivesMinusOne passes a set GUID to
        /// GetDisplayData and a get GUID to SetDisplayData to reach the unknown-GUID branch.
        /// </summary>
        private const string GetEDID = "e74e2a4d-65bb-4619-b61c-1ad417248028";
        private const string GetAdapters = "69e1a7f2-2d29-4c62-85d7-6b1c4200022e";
        private const string GetColor = "6463195a-47c7-4112-be9d-759e24871b92";
        private const string GetSharpness = "79683416-e8b3-483f-a755-aca79ea31fba";
        private const string SetHueSaturation = "5d836616-e1a5-45aa-8732-be3521b6944e";
        private const string SetYCbCr = "658494d8-38d5-4657-941a-fe2fc4069ddd";
        private const string SetSharpness = "c990894c-3dd3-49f2-ab62-43ddce17f56a";

        /// <summary>
        /// Sends empty input because the get operations used here take none. It asserts the error
        /// code is 0 before unpacking, so a call the handler did not serve fails at the error code
        /// and not as a garbled struct. T must be the struct layout the GUID's handler packs.
        /// </summary>
        private static T Get<T>(string guid) where T : struct
        {
            byte[] bytes = new IGCCDisplayHandler().GetDisplayData(guid, Array.Empty<byte>(), out int errorCode);
            Assert.Equal(0, errorCode);
            return DriverInterface<T>.GetStructure(bytes);
        }

        /// <summary>
        /// An error code of 0 only means the handler served the GUID. Whether the value was
        /// accepted is in the result struct's Status, which callers check themselves.
        /// InputOutsideItsRangeIsRefused gets Status -1 here while the error code is still 0.
        /// </summary>
        private static TResult Set<TInput, TResult>(string guid, TInput input) where TInput : struct where TResult : struct
        {
            byte[] bytes = new IGCCDisplayHandler().SetDisplayData(guid, DriverInterface<TInput>.GetByteArray(input), out int errorCode);
            Assert.Equal(0, errorCode);
            return DriverInterface<TResult>.GetStructure(bytes);
        }

        [Fact]
        public void CallIGCCEchoesWhatItIsGiven()
        {
            // Each value must come back unchanged through the interface, and the object must be
            // the concrete CallIGCC.CallObject carrying the fixed values 100 and "SValue".
            ICallIGCC call = new CallIGCC();

            Assert.Equal(7, call.PingInt(7));
            Assert.Equal("hi", call.PingString("hi"));
            CallIGCC.CallObject obj = Assert.IsType<CallIGCC.CallObject>(call.CallObjectFunction());
            Assert.Equal(100, obj.IValue);
            Assert.Equal("SValue", obj.SValue);
        }

        [Fact]
        public void EDIDIsThePanelsWithItsModes()
        {
            SDKDisplayEDIDs edids = Get<SDKDisplayEDIDs>(GetEDID);

            Assert.Equal(1, edids.DisplayCount);
            SDKDisplayEDID panel = edids.EDIDInfo[0];
            Assert.Equal(PanelId, panel.DisplayId);
            // The standard EDID header: one zero byte, six 0xFF bytes, one zero byte.
            Assert.Equal(new byte[] { 0, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0 }, panel.EDIDBlock1Byte[..8]);
            // EDID checksum rule: the 128 bytes of block one sum to a multiple of 256. For
            // example, if the first 127 bytes sum to 1000, the last byte must be 24, making 1024 =
            // 4 × 256.
            Assert.Equal(0, panel.EDIDBlock1Byte[..128].Sum(b => b) % 256);
            Assert.True(panel.SupportedModesCount > 0);
            // Only the first SupportedModesCount entries of the fixed-size array are searched, so
            // stale entries past the count cannot satisfy the check.
            Assert.Contains(panel.SupportedModes[..panel.SupportedModesCount], m => m.Width == 1920 && m.Height == 1080);
            // A display id that no display has reads nothing, and says so.
            byte[] edid = new byte[128];
            Assert.Equal(NativeMethods.NTStatus.Unsuccessful, DisplayEDID.GetEDID("1", 0, ref edid));
        }

        [Fact]
        public void AdaptersListTheOneDisplayWithItsActiveMode()
        {
            SDKDisplayAdapters adapters = Get<SDKDisplayAdapters>(GetAdapters);

            Assert.Equal(1, adapters.DisplayCount);
            SDKDisplayAdapter display = adapters.Adapters[0];
            Assert.Equal(PanelId, display.DisplayUID);
            Assert.True(display.Active && display.Primary && display.IntelAdapter);
            Assert.True(display.DisplayModesCount > 0);
            // As with EDID modes, only entries up to DisplayModesCount are checked, and each must
            // have a positive width, height and refresh rate.
            Assert.All(display.ModeTables[..display.DisplayModesCount], m => Assert.True(m.Width > 0 && m.Height > 0 && m.RefreshRate > 0));
        }

        [Fact]
        public void AnOsModeTheDriverLacksIsListedAtTheOptimalRefreshRate()
        {
            DisplayMode fullHD = new DisplayMode { Width = 1920, Height = 1080, RefreshRate = 60 };
            DisplayMode hd = new DisplayMode { Width = 1280, Height = 720, RefreshRate = 60 };

            // The 1280x720 mode appears only in the second list, so it is the one the other lists
            // lack. The test expects it in the result at 60 Hz, the refresh rate of the adapter's
            // OptimalMode.
            var modes = DisplayManager.Instance.CreateMasterModeList(new DisplayAdapter { OptimalMode = fullHD }, new[] { fullHD, hd }, new[] { fullHD }, new[] { fullHD });

            Assert.Contains(modes, m => m.Width == 1280 && m.Height == 720 && m.RefreshRate == 60);
        }

        [Fact]
        public void HueAndSaturationAreSetInTheDriver()
        {
            // Hue 30 and saturation 20 lie inside the accepted range. The read afterwards checks
            // only that the panel reports hue and saturation support, not the stored values.
            SDKSetDisplayColorReturn result = Set<SDKSetDisplayHueSaturation, SDKSetDisplayColorReturn>(SetHueSaturation, new SDKSetDisplayHueSaturation { DisplayUID = PanelId, HueValue = 30, SaturationValue = 20 });

            Assert.Equal(0, result.Status);
            Assert.True(Get<SDKDisplayColor>(GetColor).ColorData[0].HueSaturationSupported);
        }

        [Fact]
        public void InputOutsideItsRangeIsRefused()
        {
            // Three inputs that must each be refused: hue 181, DisplayUID 0 (no display has that
            // id), and sharpness intensity 101. Set still asserts an error code of 0 for all
            // three, because refusal is reported in Status and Error.
            SDKSetDisplayColorReturn hue = Set<SDKSetDisplayHueSaturation, SDKSetDisplayColorReturn>(SetHueSaturation, new SDKSetDisplayHueSaturation { DisplayUID = PanelId, HueValue = 181, SaturationValue = 0 });
            SDKSetDisplayColorReturn noDisplay = Set<SDKSetDisplayYCbCr, SDKSetDisplayColorReturn>(SetYCbCr, new SDKSetDisplayYCbCr { DisplayUID = 0, Value = 1 });
            SDKSetDisplaySharpnessReturn intensity = Set<SDKSetDisplaySharpness, SDKSetDisplaySharpnessReturn>(SetSharpness, new SDKSetDisplaySharpness { DisplayUID = PanelId, Enable = 1, Intensity = 101 });

            Assert.Equal((-1, "Incorrect Input"), (hue.Status, hue.Error));
            Assert.Equal((-1, "Incorrect Input"), (noDisplay.Status, noDisplay.Error));
            Assert.Equal((-1, "Incorrect Input"), (intensity.Status, intensity.Error));
        }

        [Fact]
        public void YCbCrIsReadBackAsSet()
        {
            // Setting 1 and then 0 makes the second pass undo the first, so a match proves the
            // read follows the set rather than a default. The test leaves YCbCr off.
            foreach (int value in new[] { 1, 0 })
            {
                SDKSetDisplayColorReturn result = Set<SDKSetDisplayYCbCr, SDKSetDisplayColorReturn>(SetYCbCr, new SDKSetDisplayYCbCr { DisplayUID = PanelId, Value = value });
                SDKDisplayColorData color = Get<SDKDisplayColor>(GetColor).ColorData[0];

                Assert.Equal(0, result.Status);
                Assert.True(color.YCbCrSupport);
                Assert.Equal(value == 1, color.YCbCrEnablePreference);
            }
        }

        [Fact]
        public void SharpnessIsNotSupportedByTheLegacyDriver()
        {
            // The driver's refusal comes back as Status, cast here to NTStatus.NotSupported, while
            // the call itself succeeds. The get side still lists the panel by its id and marks it
            // unsupported.
            SDKSetDisplaySharpnessReturn result = Set<SDKSetDisplaySharpness, SDKSetDisplaySharpnessReturn>(SetSharpness, new SDKSetDisplaySharpness { DisplayUID = PanelId, Enable = 1, Intensity = 70 });
            SDKGetDisplaySharpnessData sharpness = Get<SDKGetDisplaySharpness>(GetSharpness).SharpnessData[0];

            Assert.Equal(NativeMethods.NTStatus.NotSupported, (NativeMethods.NTStatus)result.Status);
            Assert.Equal(PanelId, sharpness.DisplayUID);
            Assert.False(sharpness.Supported);
        }

        [Fact]
        public void SystemHandlerDescribesTheSimulatedMachine()
        {
            IIGCCSystemHandler system = new IGCCSystemHandler();

            // Each system read gets its own error variable, so the tuple comparison below reports
            // all three codes at once.
            OutputDataDriverVersion version = DriverInterface<OutputDataDriverVersion>.GetStructure(system.GetSystemData(SystemGuids.GUID_GET_DRIVER_VERSION, Array.Empty<byte>(), out int versionError));
            OutputDataCoreFamily family = DriverInterface<OutputDataCoreFamily>.GetStructure(system.GetSystemData(SystemGuids.GUID_GET_CORE_FAMILY, Array.Empty<byte>(), out int familyError));
            GFXAdapters adapters = DriverInterface<GFXAdapters>.GetStructure(system.GetSystemData(SystemGuids.GUID_GET_GFX_ADAPTERS, Array.Empty<byte>(), out int adaptersError));

            Assert.Equal((0, 0, 0), (versionError, familyError, adaptersError));
            // StartsWith lets the reported version carry text after the expected number.
            Assert.StartsWith("26.20.100.7158", version.Version);
            Assert.Equal("Gen9", family.Family);
            Assert.Equal(1, adapters.AdapterCount);
            Assert.Equal("Simulated Graphics Adapter", adapters.Adapters[0].AdapterName);
            Assert.True(adapters.Adapters[0].IntelAdapter);
        }

        [Fact]
        public void PowerHandlerReadsTheDriversDPTFTemperature()
        {
            IIGCCPowerHandler power = new IGCCPowerHandler();

            KPE_DATA temperature = DriverInterface<KPE_DATA>.GetStructure(power.GetPowerData("0d97108e-d009-4461-9220-854f1981d5df", Array.Empty<byte>(), out int errorCode));
            power.SetPowerData("59c9c0af-9954-4494-bdc6-b58c9d3f23f1", Array.Empty<byte>(), out int setError);

            Assert.Equal(0, errorCode);
            Assert.Equal(KPE_DATA_TYPE.KPE_DATA_TEMPERATURE, temperature.Type);
            // The GPU's temperature now, as the simulated sysman reports it (42 to 62 degrees).
            Assert.InRange(temperature.PBuffer, 42ul, 62ul);
            // Setting is refused as for a caller that is not an administrator.
            Assert.Equal(50, setError);
        }

        [Fact]
        public void D3DGlobalSettingsAreTheAdapters()
        {
            // The adapter LUID from EscapeCall is the input. The LowPart check below confirms it
            // was actually filled before its result is trusted.
            InputDataD3DGlobalSettings input = new InputDataD3DGlobalSettings { luid = new EscapeCall().GetAdapterID() };

            byte[] bytes = new IGCCD3DHandler().GetD3DData(D3DGuids.GUID_GET_GLOBAL_GAME_SETTINGS, DriverInterface<InputDataD3DGlobalSettings>.GetByteArray(input), out int errorCode);
            // Unlike the other handlers, this operation answers with UTF-8 JSON rather than a
            // packed struct, so it is parsed with Json.NET.
            GlobalSettingsPayload settings = JsonConvert.DeserializeObject<GlobalSettingsPayload>(global::System.Text.Encoding.UTF8.GetString(bytes));

            Assert.Equal(0, errorCode);
            Assert.NotEqual(0u, input.luid.LowPart);
            Assert.NotNull(settings.PixelScaling);
            Assert.NotNull(settings.CFPS_Payload);
            Assert.NotNull(settings.AsyncCompute);
        }

        [Fact]
        public void GameSettingsAreReadBackWhenTheStoreSavedThem()
        {
            IIGCCD3DHandler d3d = new IGCCD3DHandler();
            // ApplicationName and GameName are the same, so the read by GameName targets the entry
            // this save wrote.
            D3DApplicationSettings settings = new D3DApplicationSettings { ApplicationName = "COMLibraryTests", VerticalSync = D3D_VERTICAL_SYNC.CUSTOM_VSYNC_ALWAYS_ON };
            InputDataSaveD3DGameSettings save = new InputDataSaveD3DGameSettings { GameName = "COMLibraryTests", d3DApplicationSettings = settings };

            SDKSetD3DReturn saved = DriverInterface<SDKSetD3DReturn>.GetStructure(d3d.SetD3DData(D3DGuids.GUID_SAVE_GAME_DATA, DriverInterface<InputDataSaveD3DGameSettings>.GetByteArray(save), out int saveError));
            byte[] read = d3d.GetD3DData(D3DGuids.GUID_GET_GAME_SETTINGS, DriverInterface<InputDataGetD3DGameSettings>.GetByteArray(new InputDataGetD3DGameSettings { GameName = "COMLibraryTests" }), out int readError);

            Assert.Equal((0, 0), (saveError, readError));
            // The local store opens only when it was made by this open (README, COM library).
            if (saved.Status == 0)
            {
                // On a successful save the read returns exactly the packed bytes of the settings
                // struct that was saved.
                Assert.Equal(DriverInterface<D3DApplicationSettings>.GetByteArray(settings), read);
            }
            else
            {
                // A failed save reports Status -1, and the later read yields null or at most one
                // byte instead of settings.
                Assert.Equal(-1, saved.Status);
                Assert.True(read == null || read.Length <= 1);
            }
        }

        [Fact]
        public void D3DSharpnessIsNotSupportedByTheLegacyDriver()
        {
            SDKD3DSetDisplaySharpness input = new SDKD3DSetDisplaySharpness { Enable = 1, Intensity = 70 };

            byte[] bytes = new IGCCD3DHandler().SetD3DData(D3DGuids.GUID_SET_D3D_DISPLAYSHARPNESS, DriverInterface<SDKD3DSetDisplaySharpness>.GetByteArray(input), out int errorCode);

            Assert.Equal(0, errorCode);
            Assert.Equal(NativeMethods.NTStatus.NotSupported, (NativeMethods.NTStatus)DriverInterface<SDKSetD3DReturn>.GetStructure(bytes).Status);
        }

        [Fact]
        public async Task ADeletedProfileLeavesNoRegistryValue()
        {
            D3DDriverInterface d3d = new D3DDriverInterface();
            // The profile is keyed by the JSON's GameName. The value the test then looks for is
            // that name with ".demo" appended, in both HKCU and the driver key.
            await d3d.SetD3DDriverProfile("{\"GameName\":\"COMLibraryTests\"}");
            Assert.NotNull(RegistryService.ReadHKCU("3D", "COMLibraryTests.demo"));
            Assert.True(InDriverKey("COMLibraryTests.demo"));

            await d3d.DeleteD3DDriverProfile("COMLibraryTests.demo");

            // After the delete, HKLM is checked as well, so no store keeps the value.
            Assert.Null(RegistryService.ReadHKLM("3D", "COMLibraryTests.demo"));
            Assert.Null(RegistryService.ReadHKCU("3D", "COMLibraryTests.demo"));
            Assert.False(InDriverKey("COMLibraryTests.demo"));
        }

        private static bool InDriverKey(string name)
        {
            // The query passes a null data buffer and zero size only to learn whether the value
            // exists. Success means it does.
            IntPtr key = RegistryService.GetHKRHandle();
            int type = 0, size = 0;
            // The result is stored before the key is closed, so the handle is released whether or
            // not the value was found.
            bool found = NativeMethods.RegQueryValueEx(key, name, IntPtr.Zero, ref type, IntPtr.Zero, ref size) == NativeMethods.WinError.Success;
            NativeMethods.RegCloseKey(key);
            return found;
        }

        [Fact]
        public void UnknownGuidGivesMinusOne()
        {
            IIGCCDisplayHandler display = new IGCCDisplayHandler();
            IIGCCSystemHandler system = new IGCCSystemHandler();
            IIGCCPowerHandler power = new IGCCPowerHandler();
            IIGCCD3DHandler d3d = new IGCCD3DHandler();
            // One slot per call below, each filled through its out parameter.
            int[] errors = new int[7];

            // Each call pairs a handler with a GUID it does not serve in that direction: a set
            // GUID on a get, a get GUID on a set, or a display GUID on the system and power
            // handlers.
            display.GetDisplayData(SetYCbCr, Array.Empty<byte>(), out errors[0]);
            display.SetDisplayData(GetEDID, Array.Empty<byte>(), out errors[1]);
            system.GetSystemData(SetYCbCr, Array.Empty<byte>(), out errors[2]);
            system.SetSystemData(SystemGuids.GUID_GET_DRIVER_VERSION, Array.Empty<byte>(), out errors[3]);
            power.GetPowerData(SetYCbCr, Array.Empty<byte>(), out errors[4]);
            byte[] code = d3d.GetD3DData(D3DGuids.GUID_SAVE_GAME_DATA, Array.Empty<byte>(), out errors[5]);
            d3d.SetD3DData(D3DGuids.GUID_GET_GAME_SETTINGS, Array.Empty<byte>(), out errors[6]);

            Assert.All(errors, e => Assert.Equal(-1, e));
            // Besides error code -1, the D3D get answers an unknown GUID with bytes whose first
            // Int32 is 101.
            Assert.Equal(101, BitConverter.ToInt32(code));
        }
    }
}

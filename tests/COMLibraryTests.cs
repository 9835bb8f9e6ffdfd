using System;
using System.Linq;
using PellaRel.ZALSAREL.COMLibrary;
using PellaRel.ZALSAREL.COMLibrary.Display;
using PellaRel.ZALSAREL.CoreLibrary.Display.SDK.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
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
        private const int PanelId = 0x1100;
        private const string GetEDID = "e74e2a4d-65bb-4619-b61c-1ad417248028";
        private const string GetAdapters = "69e1a7f2-2d29-4c62-85d7-6b1c4200022e";
        private const string GetColor = "6463195a-47c7-4112-be9d-759e24871b92";
        private const string GetSharpness = "79683416-e8b3-483f-a755-aca79ea31fba";
        private const string SetHueSaturation = "5d836616-e1a5-45aa-8732-be3521b6944e";
        private const string SetYCbCr = "658494d8-38d5-4657-941a-fe2fc4069ddd";
        private const string SetSharpness = "c990894c-3dd3-49f2-ab62-43ddce17f56a";

        private static T Get<T>(string guid) where T : struct
        {
            byte[] bytes = new IGCCDisplayHandler().GetDisplayData(guid, Array.Empty<byte>(), out int errorCode);
            Assert.Equal(0, errorCode);
            return DriverInterface<T>.GetStructure(bytes);
        }

        private static TResult Set<TInput, TResult>(string guid, TInput input) where TInput : struct where TResult : struct
        {
            byte[] bytes = new IGCCDisplayHandler().SetDisplayData(guid, DriverInterface<TInput>.GetByteArray(input), out int errorCode);
            Assert.Equal(0, errorCode);
            return DriverInterface<TResult>.GetStructure(bytes);
        }

        [Fact]
        public void CallIGCCEchoesWhatItIsGiven()
        {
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
            Assert.Equal(new byte[] { 0, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0 }, panel.EDIDBlock1Byte[..8]);
            Assert.Equal(0, panel.EDIDBlock1Byte[..128].Sum(b => b) % 256);
            Assert.True(panel.SupportedModesCount > 0);
            Assert.Contains(panel.SupportedModes[..panel.SupportedModesCount], m => m.Width == 1920 && m.Height == 1080);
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
            Assert.All(display.ModeTables[..display.DisplayModesCount], m => Assert.True(m.Width > 0 && m.Height > 0 && m.RefreshRate > 0));
        }

        [Fact]
        public void HueAndSaturationAreSetInTheDriver()
        {
            SDKSetDisplayColorReturn result = Set<SDKSetDisplayHueSaturation, SDKSetDisplayColorReturn>(SetHueSaturation, new SDKSetDisplayHueSaturation { DisplayUID = PanelId, HueValue = 30, SaturationValue = 20 });

            Assert.Equal(0, result.Status);
            Assert.True(Get<SDKDisplayColor>(GetColor).ColorData[0].HueSaturationSupported);
        }

        [Fact]
        public void InputOutsideItsRangeIsRefused()
        {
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
            SDKSetDisplaySharpnessReturn result = Set<SDKSetDisplaySharpness, SDKSetDisplaySharpnessReturn>(SetSharpness, new SDKSetDisplaySharpness { DisplayUID = PanelId, Enable = 1, Intensity = 70 });
            SDKGetDisplaySharpnessData sharpness = Get<SDKGetDisplaySharpness>(GetSharpness).SharpnessData[0];

            Assert.Equal(NativeMethods.NTStatus.NotSupported, (NativeMethods.NTStatus)result.Status);
            Assert.Equal(PanelId, sharpness.DisplayUID);
            Assert.False(sharpness.Supported);
        }

        [Fact]
        public void UnknownGuidGivesMinusOne()
        {
            IIGCCDisplayHandler handler = new IGCCDisplayHandler();

            handler.GetDisplayData(SetYCbCr, Array.Empty<byte>(), out int getError);
            handler.SetDisplayData(GetEDID, Array.Empty<byte>(), out int setError);

            Assert.Equal(-1, getError);
            Assert.Equal(-1, setError);
        }
    }
}

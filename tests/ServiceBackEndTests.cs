using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using DSAExternalServiceProxy;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using PellaRel.ZALSAREL.CommunicationService;
using PellaRel.ZALSAREL.CoreLibrary.Display.Svc;
using PellaRel.ZALSAREL.CoreLibrary.Display.Svc.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.DSA;
using PellaRel.ZALSAREL.CoreLibrary.Power.L0Sysman;
using PellaRel.ZALSAREL.CoreLibrary.Power.Svc;
using PellaRel.ZALSAREL.CoreLibrary.Registry;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Svc;
using PellaRel.ZALSAREL.CoreLibrary.Video.Svc;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests that change what the whole process or machine sees (environment variables, the
    /// driver key) run alone, after the others.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class MachineStateCollection
    {
        /// <summary>
        /// The collection's name and each Collection attribute both use this constant, so the
        /// classes that use it join this one non-parallel collection.
        /// </summary>
        public const string Name = "Machine state";
    }

    /// <summary>
    /// The classes the service hands its pipe operations to, called directly.
    /// </summary>
    public class ServiceBackEndTests
    {
        [Fact]
        public void PingEchoesWhatItGets()
        {
            PingService ping = new PingService();

            Assert.Equal(5, ping.PingInt(5));
            Assert.Equal(2.5, ping.PingDouble(2.5));
            Assert.Equal("hello", ping.PingStr("hello"));
        }

        [Fact]
        public async Task UnknownGuidAnswersCode101()
        {
            const string guid = "00000000-0000-0000-0000-000000000000";
            string code = "{\"Code\":101}";

            // The check compares exact strings, so any change in spacing or added fields in the
            // reply would fail it.
            Assert.Equal(code, await new DisplaySvcInterface().GetDisplayData(guid, "[]"));
            Assert.Equal(code, await new DisplaySvcInterface().SetDisplayData(guid, "[]"));
            Assert.Equal(code, await new SystemSvcInterface().GetSystemData(guid, null));
            Assert.Equal(code, await new SystemSvcInterface().SetSystemData(guid, null));
            Assert.Equal(code, await new PowerSvcInterface().GetPowerData(guid, null));
            Assert.Equal(code, await new PowerSvcInterface().SetPowerData(guid, null));
            // Video answers 101 to every GUID, known or not.
            Assert.Equal(code, await new VideoSvcInterface().GetVideoData(guid, null));
            Assert.Equal(code, await new VideoSvcInterface().SetVideoData(guid, null));
        }

        [Fact]
        public async Task DisplayColourIsReadFromTheRegistryInSliderRanges()
        {
            // Displays of this test only, in the current user's hive of the native stand-in.
            void Put(string name, double value) => RegistryService.WriteHKCU("Display\\90001", name, BitConverter.GetBytes(BitConverter.DoubleToInt64Bits(value)), RegistryValueKind.QWord);
            // Each value is stored as a QWORD holding the double's bits, the form the colour
            // reader is expected to decode.
            Put("BrightnessMode", 1);
            Put("BrightnessSimple", 0.25);
            Put("BrightnessRed", -0.25);
            Put("ContrastSimple", 1.25);
            Put("Saturation", 0.75);
            Put("Hue", 90);

            // Both 90001 and 90002 are requested, but only 90001 has values written, and the
            // single element in the reply shows that 90002 is left out.
            string json = await new DisplaySvcInterface().GetDisplayData(DisplaySvcGuids.GUID_GET_DISPLAY_COLOR, "[{\"DisplayId\":90001},{\"DisplayId\":90002}]");

            JObject display = Assert.Single(JArray.Parse(json)).Value<JObject>();
            Assert.Equal(90001, (int)display["Display_ID"]);
            Assert.Equal(1, (int)display["BrightnessMode"]);
            // Stored and returned values are on different scales: stored 0.25 reads as 100, -0.25
            // for red as -60, 1.25 contrast as 100, 0.75 saturation as -100, and hue 90 stays 90.
            // Six decimal places absorb floating-point rounding.
            Assert.Equal(100, (double)display["BrightnessSimple"], 6);
            Assert.Equal(-60, (double)display["BrightnessRed"], 6);
            Assert.Equal(100, (double)display["ContrastSimple"], 6);
            Assert.Equal(-100, (double)display["Saturation"], 6);
            Assert.Equal(90, (double)display["Hue"], 6);
            // BrightnessMode was written, so the display has a brightness record.
            Assert.False((bool)display["NoBrightnessRecord"]);
        }

        [Fact]
        public async Task SysmanDataComesFromTheLoaderInTheDriverStore()
        {
            string json = await new PowerSvcInterface().GetPowerData("36b1ae94-c035-4ec6-b9f7-575b44960c6a", null);

            JObject result = JObject.Parse(json);
            Assert.True((bool)result["Supported"]);
            // Payloads are keyed by device ID, and memory entries by index.
            JObject gpu = (JObject)result["SysmanAllPayloads"]["3E92"];
            Assert.Equal("8086", (string)gpu["DevicePropertiesPayload"]["VendoId"]);
            Assert.Equal("24", (string)gpu["DevicePropertiesPayload"]["NumberEUs"]);
            Assert.Equal("16", (string)gpu["SysmanPciPayload"]["Width"]);
            // Values come back as strings, and memory size carries its unit.
            Assert.Equal("16 GB", (string)gpu["SysmanMemoryPayload"]["0"]["MemorySize"]);
            Assert.Equal("2", (string)gpu["SysmanMemoryPayload"]["0"]["NumChannels"]);
            // The JSON form holds the same payload, not the task around it.
            Assert.Equal("2", (string)JObject.Parse(SysmanManager.GetSysmanData())["SysmanAllPayloads"]["3E92"]["SysmanMemoryPayload"]["0"]["NumChannels"]);
        }
    }

    /// <summary>
    /// Light-sensor support: the sensor is the file LIGHT_SENSOR_LUX_FILE names, and the driver's
    /// DisableALSLace value turns support off.
    /// </summary>
    [Collection(MachineStateCollection.Name)]
    public class AlsSensorSupportTests
    {
        private const string AlsSensorGuid = "dcc608bd-6147-4786-bb8c-dc6377831430";

        [Fact]
        public async Task SupportFollowsTheSensorAndTheDriverValue()
        {
            // A temp file with a lux reading stands in for the sensor.
            string luxFile = Path.GetTempFileName();
            File.WriteAllText(luxFile, "120");
            // The previous value is kept so the finally block can restore it.
            string before = Environment.GetEnvironmentVariable("LIGHT_SENSOR_LUX_FILE");
            SystemSvcInterface system = new SystemSvcInterface();
            try
            {
                Environment.SetEnvironmentVariable("LIGHT_SENSOR_LUX_FILE", luxFile);
                Assert.Equal("1", await system.GetSystemData(AlsSensorGuid, null));
                // The service's startup probe sees the same sensor.
                Assert.True(await AlsSensorAvailability.AlsSensorAvailableAsync());

                // The driver value turns support off even while the sensor file is set.
                SetDisableAlsLace(1);
                Assert.Equal("0", await system.GetSystemData(AlsSensorGuid, null));
                // The value is deleted before the next step, so only the missing sensor can
                // explain its "0".
                SetDisableAlsLace(null);

                Environment.SetEnvironmentVariable("LIGHT_SENSOR_LUX_FILE", null);
                Assert.Equal("0", await system.GetSystemData(AlsSensorGuid, null));
                Assert.False(await AlsSensorAvailability.AlsSensorAvailableAsync());
            }
            finally
            {
                // This repeats the deletion because a failed assertion could leave the value set.
                SetDisableAlsLace(null);
                Environment.SetEnvironmentVariable("LIGHT_SENSOR_LUX_FILE", before);
                File.Delete(luxFile);
            }
        }

        /// <summary>
        /// Sets (or, for null, deletes) DisableALSLace in the graphics driver's key.
        /// </summary>
        private static void SetDisableAlsLace(int? value)
        {
            IntPtr key = RegistryService.GetHKRHandle(true);
            if (value.HasValue)
            {
                // The DWORD is written as the four bytes of the int.
                NativeMethods.RegSetValueEx(key, "DisableALSLace", 0, (uint)RegistryValueKind.DWord, BitConverter.GetBytes(value.Value), sizeof(int));
            }
            else
            {
                NativeMethods.RegDeleteValue(key, "DisableALSLace");
            }
            // The handle is closed in both branches.
            NativeMethods.RegCloseKey(key);
        }
    }

    /// <summary>
    /// Driver updates from the driver-support service: the stand-in (stubs/DSA) serves a device
    /// file at the address DSA_EXTERNAL_ADDRESS names.
    /// </summary>
    [Collection(MachineStateCollection.Name)]
    public class DriverUpdateTests
    {
        private const string Request = "{\"Language\":\"en\",\"Country\":\"US\"}";

        [Fact]
        public async Task GraphicsUpdatesOfTheServiceAreListed()
        {
            string devices = Path.GetTempFileName();
            // The first line is a comment naming the columns. Of the four devices, only 7 is in
            // the Graphics category with an offered version newer than its installed one. 8 is
            // networking, 9 offers none and 10 offers an older version.
            File.WriteAllLines(devices, new[]
            {
                "# id, name, category, installed, offered",
                "7, Panel Adapter, Graphics, 26.20.100.7158, 31.0.101.4502",
                "8, Network Adapter, Networking, 22.100.1.1, 23.0.0.5",
                "9, Second Adapter, graphics, 31.0.101.4502, none",
                "10, Third Adapter, Graphics, 31.0.101.4502, 30.0.100.1"
            });
            string address = FreeAddress();
            string dsa = typeof(DriverUpdateTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "DSA").Value;
            ProcessStartInfo info = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true };
            info.ArgumentList.Add(dsa);
            info.ArgumentList.Add(devices);
            info.Environment[ExternalClient.AddressSetting] = address;
            using Process service = Process.Start(info);
            try
            {
                Assert.StartsWith("Listening on", service.StandardOutput.ReadLine());
                Environment.SetEnvironmentVariable(ExternalClient.AddressSetting, address);

                JObject result = JObject.Parse(await new DSAManager().GetDriverUpdateDataAsync(Request));

                Assert.False((bool)result["NoDSA"]);
                // UpdateCount equals the four device rows in the file, while Devices holds only
                // device 7.
                Assert.Equal(4, (int)result["UpdateCount"]);
                JToken device = Assert.Single(result["Devices"]);
                Assert.Equal(7, (int)device["Id"]);
                Assert.Equal("26.20.100.7158", (string)device["CurrentDriverVersion"]);
                Assert.Equal("31.0.101.4502", (string)device["AvailableUpdate"]["Version"]);
                Assert.True((bool)device["AvailableUpdate"]["IsUpdate"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable(ExternalClient.AddressSetting, null);
                service.Kill();
                File.Delete(devices);
            }
        }

        [Fact]
        public async Task NoServiceListeningAnswersNoDSA()
        {
            Environment.SetEnvironmentVariable(ExternalClient.AddressSetting, FreeAddress());
            try
            {
                JObject result = JObject.Parse(await new DSAManager().GetDriverUpdateDataAsync(Request));

                // The error message is shown if the check fails.
                Assert.True((bool)result["NoDSA"], (string)result["ErrorMsg"]);
                Assert.Equal(JTokenType.Null, result["Devices"].Type);
                // A null request yields null instead of a JSON reply.
                Assert.Null(await new DSAManager().GetDriverUpdateDataAsync(null));
            }
            finally
            {
                Environment.SetEnvironmentVariable(ExternalClient.AddressSetting, null);
            }
        }

        /// <summary>
        /// An address on this machine whose port nothing listens on.
        /// </summary>
        internal static string FreeAddress()
        {
            // Port 0 lets the system pick a free port, and stopping the listener leaves nothing on
            // it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return $"http://localhost:{port}/DSA/External";
        }
    }
}

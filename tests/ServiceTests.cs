using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using PellaRel.ZALSAREL.CoreLibrary.Constants;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The background service run as a process under a pseudo-terminal (script, which the
    /// light-sensor helper's console needs), with a folder of its own: its temp folder (so its pipe),
    /// the stand-in registry and the light-sensor file.
    /// </summary>
    public sealed class ServiceProcess : IDisposable
    {
        private const string DriverKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}\0000";

        private readonly Process _script;

        public string Dir { get; } = Directory.CreateTempSubdirectory("igcc-service-").FullName;

        /// <summary>What the service and the helper print on the terminal.</summary>
        public ConcurrentQueue<string> Output { get; } = new ConcurrentQueue<string>();

        public int Pid { get; }

        public ServiceProcess()
        {
            File.WriteAllText(Path.Combine(Dir, "lux"), "100");
            // The stand-in's registry file: a driver DWORD of 42, and a display's hue of 90 (a QWORD
            // holding the double's bits) in the current user's colour settings.
            string hue = Convert.ToHexString(BitConverter.GetBytes(BitConverter.DoubleToInt64Bits(90)));
            File.WriteAllText(Path.Combine(Dir, "registry"),
                $"V\t{DriverKey}\tServiceTestsDword\t4\t2a000000\n" +
                $"V\tHKEY_CURRENT_USER\\{DataConstants.CUI_ROOT_REGKEY}Display\\90001\tHue\t11\t{hue}\n");

            string service = typeof(ServiceProcess).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "Service").Value;
            var info = new ProcessStartInfo("script") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            foreach (string arg in new[] { "-qfec", "exec " + service, "/dev/null" }) info.ArgumentList.Add(arg);
            info.Environment["TMPDIR"] = Dir;
            info.Environment["WINHOST_DIR"] = Dir;
            info.Environment["LIGHT_SENSOR_LUX_FILE"] = Path.Combine(Dir, "lux");
            // A port that nothing listens on: the driver-update job finds no service there.
            info.Environment["DSA_EXTERNAL_ADDRESS"] = DriverUpdateTests.FreeAddress();
            _script = Process.Start(info);
            _script.OutputDataReceived += (_, e) => { if (e.Data != null) Output.Enqueue(e.Data); };
            _script.BeginOutputReadLine();

            Assert.True(WaitFor(() => File.Exists(Path.Combine(Dir, "CoreFxPipe_igcc.netservice")), 60), "the service's pipe did not appear:\n" + string.Join("\n", Output));
            Pid = Children(_script.Id).Single();
        }

        /// <summary>The child processes of a process (started by any of its threads).</summary>
        public static int[] Children(int pid)
        {
            try
            {
                return Directory.GetDirectories($"/proc/{pid}/task")
                    .SelectMany(task => File.ReadAllText(Path.Combine(task, "children")).Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    .Select(int.Parse).ToArray();
            }
            catch (IOException)
            {
                return Array.Empty<int>();
            }
        }

        public static bool WaitFor(Func<bool> condition, int seconds = 30)
        {
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < seconds; Thread.Sleep(100))
            {
                if (condition()) return true;
            }
            return condition();
        }

        public void Signal(string signal)
        {
            using Process kill = Process.Start("kill", $"-{signal} {Pid}");
            kill.WaitForExit();
        }

        /// <summary>One request over the pipe; the reply's root object.</summary>
        public JsonElement Call(string operation, params object[] args)
        {
            using var pipe = new NamedPipeClientStream(".", Path.Combine(Dir, "CoreFxPipe_igcc.netservice"), PipeDirection.InOut);
            pipe.Connect(10000);
            using var reader = new StreamReader(pipe);
            using var writer = new StreamWriter(pipe) { AutoFlush = true };
            writer.WriteLine(JsonSerializer.Serialize(new { Operation = operation, Args = args }));
            return JsonDocument.Parse(reader.ReadLine()).RootElement.Clone();
        }

        /// <summary>Ends the service as its service manager would, and waits for it.</summary>
        public bool Stop()
        {
            Signal("TERM");
            return _script.WaitForExit(30000);
        }

        public void Dispose()
        {
            if (!_script.HasExited && !Stop()) _script.Kill(true);
            _script.Dispose();
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// The service's pipe operations (each handed to its core back end), its startup steps and its
    /// power events. Only this class starts the service; its tests run one after another.
    /// </summary>
    public class ServiceTests : IClassFixture<ServiceProcess>
    {
        private readonly ServiceProcess _service;

        public ServiceTests(ServiceProcess service)
        {
            _service = service;
        }

        private string Result(string operation, params object[] args)
        {
            JsonElement reply = _service.Call(operation, args);
            Assert.True(reply.TryGetProperty("Result", out JsonElement result), reply.ToString());
            return result.ValueKind == JsonValueKind.String ? result.GetString() : result.GetRawText();
        }

        [Fact]
        public void EchoReturnsEachValue()
        {
            Assert.Equal("5", Result("PingInt", 5));
            Assert.Equal("2.5", Result("PingDouble", 2.5));
            Assert.Equal("hello", Result("PingStr", "hello"));
        }

        [Fact]
        public void AlsSupportIsReported()
        {
            // The service's light-sensor file holds a value and the driver does not disable LACE.
            Assert.Equal("1", Result("GetSystemSettings", "dcc608bd-6147-4786-bb8c-dc6377831430", ""));
        }

        [Fact]
        public void DisplayColourIsRead()
        {
            using JsonDocument data = JsonDocument.Parse(Result("GetDisplaySettings", "c4e8522f-7aa0-4245-94af-79ed3bc90074", "[{\"DisplayId\":90001}]"));
            JsonElement display = Assert.Single(data.RootElement.EnumerateArray());
            Assert.Equal(90001, display.GetProperty("Display_ID").GetInt32());
            Assert.Equal(90, display.GetProperty("Hue").GetDouble());
        }

        [Fact]
        public void SysmanDataIsSupported()
        {
            using JsonDocument data = JsonDocument.Parse(Result("GetPowerSettings", "36b1ae94-c035-4ec6-b9f7-575b44960c6a", ""));
            Assert.True(data.RootElement.GetProperty("Supported").GetBoolean());
        }

        [Fact]
        public void DriverRegistryDwordIsRead()
        {
            // RegistryValueKind.DWord
            Assert.Equal("42", Result("GetRegDriverInfo", "ServiceTestsDword", 4));
        }

        [Fact]
        public void VideoAnswersNotSupported()
        {
            Assert.Equal("{\"Code\":101}", Result("GetVideoSettings", "00000000-0000-0000-0000-000000000000", ""));
        }

        [Fact]
        public void DriverUpdateWithNothingListeningIsNoDSA()
        {
            string payload = JsonSerializer.Serialize(new { Language = "en", Country = "US", AppDataPath = _service.Dir });
            using JsonDocument data = JsonDocument.Parse(Result("GetDriverUpdateDataAsync", payload));
            Assert.True(data.RootElement.GetProperty("NoDSA").GetBoolean());
        }

        [Fact]
        public void UnknownOperationAndBadArgumentsFault()
        {
            Assert.True(_service.Call("NoSuchOperation").TryGetProperty("Fault", out _));
            Assert.True(_service.Call("PingInt", "five").TryGetProperty("Fault", out _));
        }

        [Fact]
        public void HelperRunsWhileTheServiceRunsAndIsAwake()
        {
            using var service = new ServiceProcess();
            Assert.True(ServiceProcess.WaitFor(() => service.Output.Any(l => l.Contains("Initialization and checks succeeded")), 30), string.Join("\n", service.Output));
            int helper = ServiceProcess.Children(service.Pid).Single();

            service.Signal("TSTP");
            Assert.True(ServiceProcess.WaitFor(() => ServiceProcess.Children(service.Pid).Length == 0, 10));

            service.Signal("CONT");
            Assert.True(ServiceProcess.WaitFor(() => ServiceProcess.Children(service.Pid).Length == 1, 10));
            int restarted = ServiceProcess.Children(service.Pid).Single();
            Assert.NotEqual(helper, restarted);

            Assert.True(service.Stop());
            Assert.False(Directory.Exists($"/proc/{restarted}"));
        }
    }
}

/*
 * Drives the light-sensor helper end to end. Each test gets a temporary directory holding the lux
 * file the sensor stub polls, the simulated machine's registry file and the app data folder, all
 * passed through environment variables. Tests change the lux file and read back the lux the helper
 * wrote to the driver's registry value, or seed that registry to change its start-up path. They
 * then check exit codes and printed text, which is gathered asynchronously into one shared buffer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The light-sensor helper run as a process on a simulated machine of its own (its own
    /// WINHOST_DIR) and a lux file; where it waits for a key it runs under a pseudo-terminal
    /// (script), as it runs from a terminal.
    /// </summary>
    public class LaceHelperTests : IDisposable
    {
        private const string DriverKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}\0000";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own directory, which
        /// Dispose removes.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory("lace").FullName;
        private readonly StringBuilder _output = new StringBuilder();

        private string LuxFile => Path.Combine(_dir, "lux");

        private string Registry => Path.Combine(_dir, "winhost", "registry");

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private Process Start(bool terminal)
        {
            // The helper's path comes from an assembly metadata entry keyed "LaceHelper"; Single
            // throws if that entry is missing or repeated.
            string helper = typeof(LaceHelperTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "LaceHelper").Value;
            string dotnet = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet";
            ProcessStartInfo info = new ProcessStartInfo(terminal ? "script" : dotnet) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            if (terminal)
            {
                // For script, -q is quiet, -e passes on the child's exit code, -f flushes output
                // and -c runs the command; /dev/null discards the typescript. The paths are
                // single-quoted because script hands the command to a shell.
                info.ArgumentList.Add("-qefc");
                info.ArgumentList.Add($"'{dotnet}' '{helper}'");
                info.ArgumentList.Add("/dev/null");
            }
            else
            {
                info.ArgumentList.Add(helper);
            }
            info.Environment["WINHOST_DIR"] = Path.GetDirectoryName(Registry);
            info.Environment["LIGHT_SENSOR_LUX_FILE"] = LuxFile;
            // .NET on Linux places LocalApplicationData under XDG_DATA_HOME, so the helper's local
            // folder stays inside the test directory.
            info.Environment["XDG_DATA_HOME"] = Path.Combine(_dir, "data");
            Process process = Process.Start(info);
            // Lines arrive on a thread-pool thread, so both this append and Printed lock the
            // buffer.
            process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            return process;
        }

        private bool Printed(string text)
        {
            lock (_output) return _output.ToString().Contains(text);
        }

        /// <summary>
        /// The lux the simulated driver last received, from the machine's registry file.
        /// </summary>
        private uint? DriverLux()
        {
            string line = File.Exists(Registry) ? File.ReadAllLines(Registry).FirstOrDefault(l => l.StartsWith($"V\t{DriverKey}\tAmbientLightLux\t")) : null;
            // Field 4 holds the value's bytes in hex, read as a UInt32 in machine byte order:
            // "2C010000" gives 300 on a little-endian machine.
            return line == null ? null : BitConverter.ToUInt32(Convert.FromHexString(line.Split('\t')[4]));
        }

        [Fact]
        public void LuxMovedBy30ReachesTheDriverAndASmallerMoveDoesNot()
        {
            File.WriteAllText(LuxFile, "100");
            using Process helper = Start(terminal: true);
            Assert.True(ServiceProcess.WaitFor(() => Printed("Initialization and checks succeeded.")), _output.ToString());

            File.WriteAllText(LuxFile, "300");
            Assert.True(ServiceProcess.WaitFor(() => DriverLux() == 300), _output.ToString());
            // 20 lux is enough for the sensor to report, not for the helper to send.
            File.WriteAllText(LuxFile, "320");
            // This is a fixed wait because the test checks that nothing happens; the sensor stub
            // reads the file every 100 ms.
            Thread.Sleep(1500);
            Assert.Equal(300u, DriverLux());
            // Measured from the last value sent, not the last reading.
            File.WriteAllText(LuxFile, "340");
            Assert.True(ServiceProcess.WaitFor(() => DriverLux() == 340), _output.ToString());

            helper.StandardInput.Write("q");
            helper.StandardInput.Flush();
            Assert.True(helper.WaitForExit(20000), _output.ToString());
            Assert.Equal(0, helper.ExitCode);
        }

        [Fact]
        public void LaceDisabledInRegistryEndsTheHelperAtOnce()
        {
            File.WriteAllText(LuxFile, "100");
            Directory.CreateDirectory(Path.GetDirectoryName(Registry));
            File.WriteAllText(Registry, $"V\t{DriverKey}\tDisableALSLace\t4\t01000000\n");
            using Process helper = Start(terminal: false);

            Assert.True(helper.WaitForExit(20000));
            // The parameterless WaitForExit also waits until redirected output has been read to
            // the end, so Printed sees the last lines.
            helper.WaitForExit();
            Assert.Equal(0, helper.ExitCode);
            Assert.True(Printed("Lace is disabled in registry"), _output.ToString());
            Assert.False(Printed("attempt 1 of 5"), _output.ToString());
        }

        [Fact]
        public void NoSensorEndsTheHelperAfterItsRetriesWithTheSensorCode()
        {
            using Process helper = Start(terminal: false);

            // No lux file is written, so the sensor stub reports no sensor and the helper goes
            // through all its retries.
            Assert.True(helper.WaitForExit(40000));
            helper.WaitForExit();
            Assert.Equal(7, helper.ExitCode); // ExitCode.SensorNotInitialized
            Assert.True(Printed("Waiting 2 seconds before attempt 5 of 5..."), _output.ToString());
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Sharpness through the COM library's display handler on a simulated machine of its own (its
    /// own WINHOST_DIR) whose driver is of the newer escape generation (WINHOST_DRIVER=yangra): the
    /// example program sets it in one process and reads it back in another.
    /// </summary>
    public class SharpnessTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("sharpness").FullName;

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private string Example(params string[] args)
        {
            string example = typeof(SharpnessTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "COMExample").Value;
            ProcessStartInfo info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { UseShellExecute = false, RedirectStandardOutput = true };
            info.ArgumentList.Add(example);
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            info.Environment["WINHOST_DRIVER"] = "yangra";
            info.Environment["WINHOST_DIR"] = Path.Combine(_dir, "winhost");
            info.Environment["XDG_DATA_HOME"] = Path.Combine(_dir, "data");
            using Process process = Process.Start(info);
            string output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(60000), output);
            Assert.Equal(0, process.ExitCode);
            return output;
        }

        [Fact]
        public void SharpnessSetInOneProcessIsReadBackInAnother()
        {
            string set = Example("Display", "set", "c990894c-3dd3-49f2-ab62-43ddce17f56a", "00110000", "01000000", "46000000", "00000000");
            string get = Example("Display", "get", "79683416-e8b3-483f-a755-aca79ea31fba");

            // The set's return is all zero bytes: status 0.
            Assert.Contains("errorCode: 0", set);
            Assert.DoesNotContain("000000:", set);
            // One display, 0x1100: supported, enabled, intensity 70.
            Assert.Contains("000000: 01000000001100000100000001000000" + "46", get);
        }
    }
}

/*
 * Each test writes a bundle description to a temp file, then runs the engine, whose path comes
 * from assembly metadata, under mono with that file and the given arguments. Run returns the exit
 * code and the stdout lines, and the tests look for a whole echoed line or compare the exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The installer plug-in run by the engine stand-in under Mono, with a bundle of packages
    /// that echo what they are given.
    /// </summary>
    public class SfxArgPassingBATests
    {
        private static (int ExitCode, string[] Lines) Run(string bundle, params string[] args)
        {
            string engine = typeof(SfxArgPassingBATests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "BurnEngine").Value;
            string file = Path.GetTempFileName();
            File.WriteAllText(file, bundle);
            ProcessStartInfo info = new ProcessStartInfo("mono") { UseShellExecute = false, RedirectStandardOutput = true };
            info.ArgumentList.Add(engine);
            info.ArgumentList.Add(file);
            foreach (string arg in args) info.ArgumentList.Add(arg);
            using Process process = Process.Start(info);
            // Stdout is read to its end before waiting, so the child cannot block on a full pipe.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output.Split('\n'));
        }

        [Theory]
        [InlineData("Setup foo bar -s", "-passive")]
        [InlineData("Setup foo bar -s", "-quiet")]
        [InlineData("Setup foo bar")]
        public void PackageGetsTheFilteredArguments(string expected, params string[] display)
        {
            // The display switch is followed by arguments the plug-in filters; the expected line
            // shows what reaches the package, e.g. "-passive" becomes "-s".
            string[] args = display.Concat(new[] { "-a", "foo_ssw", new string('x', 4001), "bar" }).ToArray();
            var (exitCode, lines) = Run("Setup Present echo Setup [CommandLineArgs]", args);
            Assert.Equal(0, exitCode);
            Assert.Contains(expected, lines);
        }

        [Fact]
        public void EveryPackageIsPlannedPresent()
        {
            // The package is marked Absent, yet its output is expected, so it must still be
            // planned present.
            var (exitCode, lines) = Run("Docs Absent echo Docs installed");
            Assert.Equal(0, exitCode);
            Assert.Contains("Docs installed", lines);
        }

        [Fact]
        public void FailingPackageExitCodeIsTheEngineExitCode()
        {
            // A Linux exit status keeps the low 8 bits: 1603 arrives as 67 both ways.
            var (exitCode, _) = Run("Setup Present sh -c \"exit 1603\"");
            Assert.Equal(1603 & 0xFF, exitCode);
        }
    }
}

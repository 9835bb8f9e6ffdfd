/*
 * Runs DorriMex as a child dotnet process with "key:value" arguments and checks its exit code,
 * which carries the datastore method's result. One temporary cache file links a store to the reads
 * after it, and a result of -1 shows up as 255 because a Linux exit status keeps only its low
 * eight bits.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DorriMex ends its process with Environment.Exit, so it runs here as a process.
    /// </summary>
    public class DorriMexTests
    {
        private static int Run(params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet") { UseShellExecute = false };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "DorriMex.dll"));
            foreach (string arg in args) info.ArgumentList.Add(arg);
            using Process process = Process.Start(info);
            process.WaitForExit();
            return process.ExitCode;
        }

        [Fact]
        public void StoredValueIsReadBackAsExitCode()
        {
            string cache = Path.GetTempFileName();
            // GetTempFileName creates an empty file, so the store starts from an empty cache.
            Assert.Equal(0, Run("method:StoreValue", "cache:" + cache, "env:LIVE", "storage:SQL", "arg:answer", "arg:42"));
            Assert.Equal(42, Run("method:ReadValue", "cache:" + cache, "env:LIVE", "storage:SQL", "arg:answer"));
            // Another environment does not see the value.
            Assert.Equal(255, Run("method:ReadValue", "cache:" + cache, "env:TEST", "storage:SQL", "arg:answer"));
        }

        [Theory]
        [InlineData("method:ReadValue", "env:NOPE")]
        [InlineData("method:ReadValue", "storage:NOPE")]
        [InlineData("method:", "env:TEST")]
        [InlineData("method:NoSuchMethod", "env:TEST")]
        public void BadArgumentsExitWithMinusOne(string method, string option)
        {
            // Each case breaks one argument: an unknown env or storage name, or an empty or
            // unknown method.
            Assert.Equal(255, Run(method, option, "cache:" + Path.GetTempFileName(), "arg:answer"));
        }
    }
}

// Stand-in for the installer engine's part that hosts a bootstrapper application (the installer
// plug-in): it loads the plug-in through BootstrapperCore's own BootstrapperApplicationFactory
// in a domain configured by the plug-in's BootstrapperCore.config, implements the engine calls the
// plug-in makes (Detect, Plan, Apply, Quit, Log, string variables) and raises the callbacks the
// plug-in overrides in the engine's order. Its packages come from a bundle file; it exits with the
// code the plug-in passes to Quit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BurnEngine
{
    /// <summary>
    /// A package of the bundle: a command line that Apply runs when the package is planned Present.
    /// </summary>
    internal sealed class Package
    {
        public string Id;
        public RequestState State;
        public string CommandLine;
    }

    /// <summary>
    /// The engine: calls from the plug-in are queued and carried out in order on the engine's thread.
    /// </summary>
    internal sealed class Engine : MarshalByRefObject, IBootstrapperEngine
    {
        private readonly BlockingCollection<Action> messages = new BlockingCollection<Action>();
        private readonly Dictionary<string, string> variables = new Dictionary<string, string>();
        private readonly List<Package> packages;
        private IBootstrapperApplication application;
        private int exitCode;

        public Engine(List<Package> packages)
        {
            this.packages = packages;
        }

        /// <summary>
        /// Starts the plug-in and carries out its calls until it quits; returns its exit code.
        /// </summary>
        public int Run(IBootstrapperApplication application)
        {
            this.application = application;
            application.OnStartup();
            foreach (Action message in messages.GetConsumingEnumerable())
            {
                message();
            }
            return exitCode;
        }

        public void Log(LogLevel level, string wzMessage) => Console.WriteLine(wzMessage);

        public void SetVariableString(string wzVariable, IntPtr wzValue) => variables[wzVariable] = Marshal.PtrToStringUni(wzValue);

        public void Detect(IntPtr hwndParent) => messages.Add(() => application.OnDetectComplete(0));

        public void Plan(LaunchAction action) => messages.Add(() =>
        {
            foreach (Package package in packages)
            {
                application.OnPlanPackageBegin(package.Id, ref package.State);
                Log(LogLevel.Standard, "Planned package " + package.Id + ": " + package.State);
            }
            application.OnPlanComplete(0);
        });

        public void Apply(IntPtr hwndParent) => messages.Add(() =>
        {
            int status = 0;
            foreach (Package package in packages.Where(p => p.State == RequestState.Present))
            {
                status = Execute(package);
                if (status != 0)
                {
                    break;
                }
            }
            application.OnApplyComplete(status, ApplyRestart.None);
        });

        public void Quit(int dwExitCode)
        {
            exitCode = dwExitCode;
            messages.CompleteAdding();
        }

        /// <summary>
        /// Runs a package's command line with the engine's variables put in place of [Name]; a
        /// failure becomes the HRESULT of its Win32 code.
        /// </summary>
        private int Execute(Package package)
        {
            string commandLine = Regex.Replace(package.CommandLine, @"\[(\w+)\]",
                m => variables.TryGetValue(m.Groups[1].Value, out string value) ? value : "");
            Log(LogLevel.Standard, "Applying package " + package.Id + ": " + commandLine);
            // Split as Windows splits a command line, then quoted for Mono's own split.
            IntPtr argv = CommandLineToArgvW(commandLine, out int argc);
            string[] words = Enumerable.Range(0, argc).Select(i => Marshal.PtrToStringUni(Marshal.ReadIntPtr(argv, i * IntPtr.Size))).ToArray();
            LocalFree(argv);
            string arguments = string.Join(" ", words.Skip(1).Select(w => "'" + w.Replace("'", "'\\''") + "'"));
            try
            {
                using (Process process = Process.Start(new ProcessStartInfo(words[0], arguments) { UseShellExecute = false }))
                {
                    process.WaitForExit();
                    Log(LogLevel.Standard, "Package " + package.Id + " exited with " + process.ExitCode);
                    return process.ExitCode == 0 ? 0 : unchecked((int)0x80070000) | (process.ExitCode & 0xFFFF);
                }
            }
            catch (Win32Exception e)
            {
                Log(LogLevel.Error, "Package " + package.Id + " failed to start: " + e.Message);
                return unchecked((int)0x80070000) | (e.NativeErrorCode & 0xFFFF);
            }
        }

        [DllImport("shell32.dll")]
        private static extern IntPtr CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string lpCmdLine, out int pNumArgs);

        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr hMem);

        public void GetPackageCount(out int pcPackages) => throw new NotImplementedException();
        public int GetVariableNumeric(string wzVariable, out long pllValue) => throw new NotImplementedException();
        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue) => throw new NotImplementedException();
        public int GetVariableVersion(string wzVariable, out long pqwValue) => throw new NotImplementedException();
        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut) => throw new NotImplementedException();
        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) => throw new NotImplementedException();
        public void EvaluateCondition(string wzCondition, out bool pf) => throw new NotImplementedException();
        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) => throw new NotImplementedException();
        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) => throw new NotImplementedException();
        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) => throw new NotImplementedException();
        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) => throw new NotImplementedException();
        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) => throw new NotImplementedException();
        public void SetVariableNumeric(string wzVariable, long llValue) => throw new NotImplementedException();
        public void SetVariableVersion(string wzVariable, long qwValue) => throw new NotImplementedException();
        public void CloseSplashScreen() => throw new NotImplementedException();
        public int Elevate(IntPtr hwndParent) => throw new NotImplementedException();
        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) => throw new NotImplementedException();
    }

    internal static class Program
    {
        /// <summary>
        /// BurnEngine.exe BUNDLE [-quiet|-passive] [ARGS...]: BUNDLE has one package a line,
        /// "Id State CommandLine", State being the request the engine proposes (Present or Absent);
        /// ARGS are the plug-in's command line.
        /// </summary>
        private static int Main(string[] args)
        {
            Display display = Display.Full;
            List<string> rest = new List<string>();
            foreach (string arg in args.Skip(1))
            {
                if (arg.Equals("-quiet", StringComparison.OrdinalIgnoreCase))
                {
                    display = Display.None;
                }
                else if (arg.Equals("-passive", StringComparison.OrdinalIgnoreCase))
                {
                    display = Display.Passive;
                }
                else
                {
                    rest.Add(Quote(arg));
                }
            }

            List<Package> packages = File.ReadAllLines(args[0])
                .Where(line => line.Trim().Length > 0 && !line.StartsWith("#"))
                .Select(line => line.Trim().Split(new[] { ' ' }, 3))
                .Select(p => new Package { Id = p[0], State = (RequestState)Enum.Parse(typeof(RequestState), p[1]), CommandLine = p[2] })
                .ToList();

            // The command the engine hands over; its fields are read-only to the plug-in.
            object command = new Command();
            SetField(command, "action", LaunchAction.Install);
            SetField(command, "display", display);
            SetField(command, "wzCommandLine", string.Join(" ", rest));
            Command bootstrapperCommand = (Command)command;

            string folder = AppDomain.CurrentDomain.BaseDirectory;
            AppDomain domain = AppDomain.CreateDomain("BootstrapperApplication", null, new AppDomainSetup
            {
                ApplicationBase = folder,
                ConfigurationFile = Path.Combine(folder, "BootstrapperCore.config"),
            });
            IBootstrapperApplicationFactory factory = (IBootstrapperApplicationFactory)domain.CreateInstanceAndUnwrap(
                typeof(BootstrapperApplicationFactory).Assembly.FullName, typeof(BootstrapperApplicationFactory).FullName);
            Engine engine = new Engine(packages);
            int exitCode = engine.Run(factory.Create(engine, ref bootstrapperCommand));
            engine.Log(LogLevel.Standard, "Exit code: " + exitCode);
            return exitCode;
        }

        private static void SetField(object command, string name, object value)
        {
            typeof(Command).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, value);
        }

        /// <summary>
        /// Quotes an argument for a Windows command line, so that the plug-in's split gives it back.
        /// </summary>
        private static string Quote(string arg)
        {
            if (arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
            {
                return arg;
            }
            StringBuilder quoted = new StringBuilder("\"");
            int slashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    slashes++;
                    continue;
                }
                quoted.Append('\\', c == '"' ? 2 * slashes + 1 : slashes).Append(c);
                slashes = 0;
            }
            return quoted.Append('\\', 2 * slashes).Append('"').ToString();
        }
    }
}

/*
 * Reads the test assembly's deps.json to find the project libraries built with it, loads each of
 * their runtime assemblies, and collects every static method marked as a platform invoke. Each one
 * is prelinked, which makes the runtime resolve its native library and entry point without calling
 * it. Failures are gathered with the declaring type and message, and the test fails if any were
 * gathered or if nothing bound at all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The native stand-in (stubs/native) must export every function the program's own assemblies
    /// import, under each DLL name they use.
    /// </summary>
    public class NativeStandInTests
    {
        /// <summary>
        /// The assemblies the build produces: the "project" libraries of this test's deps.json.
        /// </summary>
        private static IEnumerable<Assembly> ProjectAssemblies()
        {
            string deps = Path.Combine(AppContext.BaseDirectory, typeof(NativeStandInTests).Assembly.GetName().Name + ".deps.json");
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(deps));
            JsonElement libraries = doc.RootElement.GetProperty("libraries");
            // Only the first framework entry under "targets" is read; its property names use the
            // same "name/version" keys as "libraries".
            foreach (JsonProperty target in doc.RootElement.GetProperty("targets").EnumerateObject().First().Value.EnumerateObject())
            {
                // Package libraries and projects without runtime assets are skipped.
                if (libraries.GetProperty(target.Name).GetProperty("type").GetString() == "project" && target.Value.TryGetProperty("runtime", out JsonElement runtime))
                {
                    foreach (JsonProperty file in runtime.EnumerateObject())
                    {
                        // Runtime keys are relative paths, so only the file name is kept and each
                        // assembly loads from the output folder.
                        yield return Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, Path.GetFileName(file.Name)));
                    }
                }
            }
        }

        [Fact]
        public void EveryDllImportBindsToAnExport()
        {
            List<string> missing = new List<string>();
            int bound = 0;
            foreach (MethodInfo method in ProjectAssemblies().SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
                .Where(m => m.Attributes.HasFlag(MethodAttributes.PinvokeImpl)))
            {
                try
                {
                    // A missing library or export throws here instead of at the first real call.
                    Marshal.Prelink(method);
                    bound++;
                }
                catch (Exception e)
                {
                    missing.Add($"{method.DeclaringType.FullName}.{method.Name}: {e.GetType().Name}: {e.Message}");
                }
            }
            Assert.True(missing.Count == 0, "Imports the native stand-in does not serve:\n" + string.Join("\n", missing));
            // Guards against passing when no imports were found, such as when deps.json lists no
            // project runtime files.
            Assert.NotEqual(0, bound);
        }
    }
}

// Stand-in for System.Management (WMI queries through ManagementObjectSearcher), which throws on
// Linux. Only the members the program calls. A query names one WMI class; the searcher answers the
// classes and properties the program reads from this machine's /proc, /sys and /etc/os-release, with
// the property types WMI gives them. A class the searcher has no source for throws, as WMI does
// for an invalid class.
// Win32_VideoController lists first the graphics adapter that the native stand-in simulates, as its
// registry describes the driver.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// One WMI object: its properties by name (case-insensitive, as in WMI).
    /// </summary>
    public class ManagementBaseObject : IDisposable
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A property the class does not have throws, as WMI does ("Not found").
        /// </summary>
        public object this[string propertyName] => Properties[propertyName];

        public object GetPropertyValue(string propertyName) => this[propertyName];

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A WMI object that may have methods.
    /// </summary>
    public class ManagementObject : ManagementBaseObject
    {
        internal Func<string, object[], object> Methods = (name, args) => throw new NotSupportedException("Method not found: " + name);

        /// <summary>
        /// Runs the method; out parameters are written into args in order.
        /// </summary>
        public object InvokeMethod(string methodName, object[] args) => Methods(methodName, args);
    }

    /// <summary>
    /// The objects a query returned.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public ManagementObjectEnumerator GetEnumerator() => new ManagementObjectEnumerator(_objects);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private readonly List<ManagementObject> _objects;
            private int _index = -1;

            internal ManagementObjectEnumerator(List<ManagementObject> objects)
            {
                _objects = objects;
            }

            public ManagementBaseObject Current => _objects[_index];

            object IEnumerator.Current => Current;

            public bool MoveNext() => ++_index < _objects.Count;

            public void Reset() => _index = -1;

            public void Dispose()
            {
            }
        }
    }

    /// <summary>
    /// A WQL select query.
    /// </summary>
    public class SelectQuery
    {
        public SelectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; }
    }

    /// <summary>
    /// Runs a WQL "SELECT … FROM class" query; the scope (namespace) does not change the answer.
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        public ManagementObjectSearcher(string scope, string queryString)
        {
            _query = queryString;
        }

        public ManagementObjectSearcher(SelectQuery query)
        {
            _query = query.QueryString;
        }

        /// <summary>
        /// The objects of the queried class; an unknown class throws, as WMI does ("Invalid class").
        /// </summary>
        public ManagementObjectCollection Get()
        {
            Match match = Regex.Match(_query, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase);
            if (!match.Success || !WmiClasses.Sources.TryGetValue(match.Groups[1].Value, out Func<IEnumerable<ManagementObject>> source))
            {
                throw new NotSupportedException("Invalid class in query: " + _query);
            }
            return new ManagementObjectCollection(source().ToList());
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// WMI (DMTF) date-time strings: yyyyMMddHHmmss.ffffff followed by the UTC offset in minutes.
    /// </summary>
    public static class ManagementDateTimeConverter
    {
        public static DateTime ToDateTime(string dmtfDate)
        {
            DateTime time = DateTime.ParseExact(dmtfDate.Substring(0, 21), "yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture);
            int offsetMinutes = int.Parse(dmtfDate.Substring(21), NumberStyles.Integer, CultureInfo.InvariantCulture);
            return new DateTimeOffset(time, TimeSpan.FromMinutes(offsetMinutes)).LocalDateTime;
        }

        internal static string ToDmtfDateTime(DateTime date)
        {
            DateTimeOffset local = new DateTimeOffset(date.ToLocalTime());
            return local.ToString("yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture)
                + ((int)local.Offset.TotalMinutes).ToString("+000;-000", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The WMI classes the program queries, each read from this machine.
    /// </summary>
    internal static class WmiClasses
    {
        internal static readonly Dictionary<string, Func<IEnumerable<ManagementObject>>> Sources =
            new Dictionary<string, Func<IEnumerable<ManagementObject>>>(StringComparer.OrdinalIgnoreCase)
            {
                ["Win32_OperatingSystem"] = OperatingSystem,
                ["Win32_Processor"] = Processors,
                ["Win32_BaseBoard"] = BaseBoard,
                ["Win32_ComputerSystem"] = ComputerSystem,
                ["Win32_DiskDrive"] = DiskDrives,
                ["Win32_VideoController"] = VideoControllers,
                ["Win32_PhysicalMemory"] = PhysicalMemory,
                ["Win32_Process"] = Processes,
                ["MSSmBios_RawSMBiosTables"] = RawSMBiosTables,
            };

        private const string Dmi = "/sys/class/dmi/id/";
        private const string SmBiosTable = "/sys/firmware/dmi/tables/DMI";

        private static ManagementObject New(params (string Name, object Value)[] properties)
        {
            ManagementObject obj = new ManagementObject();
            foreach ((string name, object value) in properties)
            {
                obj.Properties[name] = value;
            }
            return obj;
        }

        /// <summary>
        /// A file's text without surrounding white space, or null when it cannot be read.
        /// </summary>
        private static string Read(string path)
        {
            try
            {
                return File.ReadAllText(path).Trim();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// "key: value" (or key=value) lines of a file; the first line of a key wins.
        /// </summary>
        private static Dictionary<string, string> Fields(IEnumerable<string> lines, char separator)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string line in lines)
            {
                int at = line.IndexOf(separator);
                if (at > 0)
                {
                    fields.TryAdd(line.Substring(0, at).Trim(), line.Substring(at + 1).Trim().Trim('"'));
                }
            }
            return fields;
        }

        private static IEnumerable<ManagementObject> OperatingSystem()
        {
            Dictionary<string, string> release = Fields(File.Exists("/etc/os-release") ? File.ReadAllLines("/etc/os-release") : Array.Empty<string>(), '=');
            Dictionary<string, string> memory = Fields(File.ReadAllLines("/proc/meminfo"), ':');
            // The kernel's build number is the "#N" that starts its version string.
            Match build = Regex.Match(Read("/proc/sys/kernel/version") ?? string.Empty, @"^#(\d+)");
            yield return New(
                ("Caption", release.GetValueOrDefault("PRETTY_NAME") ?? "Linux"),
                ("Version", Read("/proc/sys/kernel/osrelease")),
                ("BuildNumber", build.Success ? build.Groups[1].Value : null),
                ("TotalVisibleMemorySize", ulong.Parse(memory["MemTotal"].Split(' ')[0], CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// One object per physical processor package.
        /// </summary>
        private static IEnumerable<ManagementObject> Processors()
        {
            string[] blocks = File.ReadAllText("/proc/cpuinfo").Split("\n\n", StringSplitOptions.RemoveEmptyEntries);
            HashSet<string> packages = new HashSet<string>();
            foreach (string block in blocks)
            {
                Dictionary<string, string> cpu = Fields(block.Split('\n'), ':');
                if (!cpu.ContainsKey("processor") || !packages.Add(cpu.GetValueOrDefault("physical id") ?? "0"))
                {
                    continue;
                }
                string maxKHz = Read("/sys/devices/system/cpu/cpu" + cpu["processor"] + "/cpufreq/cpuinfo_max_freq");
                uint maxMHz = maxKHz != null
                    ? uint.Parse(maxKHz, CultureInfo.InvariantCulture) / 1000
                    : (uint)double.Parse(cpu.GetValueOrDefault("cpu MHz") ?? "0", CultureInfo.InvariantCulture);
                yield return New(
                    ("Name", cpu.GetValueOrDefault("model name")),
                    ("NumberOfCores", uint.Parse(cpu.GetValueOrDefault("cpu cores") ?? "1", CultureInfo.InvariantCulture)),
                    ("MaxClockSpeed", maxMHz),
                    ("Manufacturer", cpu.GetValueOrDefault("vendor_id")));
            }
        }

        private static IEnumerable<ManagementObject> BaseBoard()
        {
            if (Directory.Exists(Dmi))
            {
                yield return New(
                    ("Manufacturer", Read(Dmi + "board_vendor")),
                    ("SerialNumber", Read(Dmi + "board_serial")),
                    ("Product", Read(Dmi + "board_name")));
            }
        }

        /// <summary>
        /// PCSystemType from the SMBIOS chassis type: 1 desktop, 2 mobile, 4 server, 0 unknown.
        /// </summary>
        private static IEnumerable<ManagementObject> ComputerSystem()
        {
            int chassis = int.TryParse(Read(Dmi + "chassis_type"), out int value) ? value : 0;
            ushort pcSystemType = chassis switch
            {
                3 or 4 or 5 or 6 or 7 or 13 or 15 or 16 or 35 or 36 => 1,
                8 or 9 or 10 or 11 or 12 or 14 or 30 or 31 or 32 => 2,
                17 or 23 or 28 or 29 => 4,
                _ => 0,
            };
            yield return New(("PCSystemType", pcSystemType));
        }

        /// <summary>
        /// Block devices backed by a device (not loop or RAM disks); sizes in bytes.
        /// </summary>
        private static IEnumerable<ManagementObject> DiskDrives()
        {
            foreach (string block in Directory.GetDirectories("/sys/block").OrderBy(b => b, StringComparer.Ordinal))
            {
                if (!Directory.Exists(Path.Combine(block, "device")) || Path.GetFileName(block).StartsWith("loop", StringComparison.Ordinal))
                {
                    continue;
                }
                ulong sectors = ulong.Parse(Read(Path.Combine(block, "size")) ?? "0", CultureInfo.InvariantCulture);
                yield return New(
                    ("Caption", Read(Path.Combine(block, "device", "model")) ?? Path.GetFileName(block)),
                    ("Size", sectors * 512));
            }
        }

        /// <summary>
        /// PCI devices of the display class; the name comes from the PCI ID database when there is
        /// one, the driver version from the driver's module (or the kernel it is built into).
        /// </summary>
        private static IEnumerable<ManagementObject> VideoControllers()
        {
            // First the simulated graphics adapter that the program drives (the native stand-in),
            // as its driver key in the registry describes it.
            const string driverKey = @"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}\0000";
            string simulatedName = RegistryString(driverKey, "DriverDesc");
            if (simulatedName != null)
            {
                string date = RegistryString(driverKey, "DriverDate");
                yield return New(
                    ("Name", simulatedName),
                    ("DriverVersion", RegistryString(driverKey, "DriverVersion")),
                    ("DriverDate", date != null ? ManagementDateTimeConverter.ToDmtfDateTime(DateTime.ParseExact(date, "M-d-yyyy", CultureInfo.InvariantCulture)) : null));
            }
            const string pci = "/sys/bus/pci/devices";
            if (!Directory.Exists(pci))
            {
                yield break;
            }
            foreach (string device in Directory.GetDirectories(pci).OrderBy(d => d, StringComparer.Ordinal))
            {
                if (!(Read(Path.Combine(device, "class")) ?? string.Empty).StartsWith("0x03", StringComparison.Ordinal))
                {
                    continue;
                }
                string Id(string file) => (Read(Path.Combine(device, file)) ?? "0x0000").Substring(2).ToUpperInvariant();
                string pnpDeviceID = "PCI\\VEN_" + Id("vendor") + "&DEV_" + Id("device") + "&SUBSYS_" + Id("subsystem_device") + Id("subsystem_vendor") + "&REV_" + Id("revision");
                string kernel = Read("/proc/sys/kernel/osrelease");
                string module = Path.Combine(device, "driver", "module");
                string version = Read(Path.Combine(module, "version")) ?? (Directory.Exists(Path.Combine(device, "driver")) ? kernel : null);
                string modules = "/lib/modules/" + kernel;
                // AdapterRAM is the largest memory window the device decodes, at most 4 GB (uint32).
                ulong largest = 0;
                foreach (string line in File.Exists(Path.Combine(device, "resource")) ? File.ReadAllLines(Path.Combine(device, "resource")) : Array.Empty<string>())
                {
                    string[] range = line.Split(' ');
                    ulong start = Convert.ToUInt64(range[0], 16), end = Convert.ToUInt64(range[1], 16);
                    largest = end > start ? Math.Max(largest, end - start + 1) : largest;
                }
                yield return New(
                    ("Name", PciName(Id("vendor"), Id("device")) ?? pnpDeviceID),
                    ("DriverVersion", version),
                    ("DriverDate", version != null && Directory.Exists(modules) ? ManagementDateTimeConverter.ToDmtfDateTime(Directory.GetLastWriteTime(modules)) : null),
                    ("AdapterRAM", largest > 0 ? (uint)Math.Min(largest, uint.MaxValue) : null),
                    ("PNPDeviceID", pnpDeviceID));
            }
        }

        [System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int RegOpenKeyExW(IntPtr hKey, string subKey, uint options, uint samDesired, out IntPtr result);

        [System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int RegQueryValueExW(IntPtr hKey, string valueName, IntPtr reserved, out uint type, char[] data, ref uint size);

        [System.Runtime.InteropServices.DllImport("advapi32.dll")]
        private static extern int RegCloseKey(IntPtr hKey);

        /// <summary>
        /// A string value under HKEY_LOCAL_MACHINE, or null when there is none or no registry.
        /// </summary>
        private static string RegistryString(string key, string value)
        {
            try
            {
                if (RegOpenKeyExW(new IntPtr(unchecked((int)0x80000002)), key, 0, 0x20019 /* KEY_READ */, out IntPtr handle) != 0)
                {
                    return null;
                }
                char[] data = new char[260];
                uint size = (uint)data.Length * 2;
                int result = RegQueryValueExW(handle, value, IntPtr.Zero, out uint type, data, ref size);
                RegCloseKey(handle);
                return result == 0 && type == 1 /* REG_SZ */ ? new string(data, 0, (int)size / 2).TrimEnd('\0') : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// "Vendor Device" from the PCI ID database, or null when there is none.
        /// </summary>
        private static string PciName(string vendor, string device)
        {
            string database = new[] { "/usr/share/misc/pci.ids", "/usr/share/hwdata/pci.ids" }.FirstOrDefault(File.Exists);
            if (database == null)
            {
                return null;
            }
            string vendorName = null;
            foreach (string line in File.ReadLines(database))
            {
                if (vendorName == null && line.StartsWith(vendor.ToLowerInvariant() + "  ", StringComparison.Ordinal))
                {
                    vendorName = line.Substring(6);
                }
                else if (vendorName != null && line.StartsWith("\t" + device.ToLowerInvariant() + "  ", StringComparison.Ordinal))
                {
                    return vendorName + " " + line.Substring(7);
                }
                else if (vendorName != null && line.Length > 0 && line[0] != '\t' && line[0] != '#')
                {
                    break;
                }
            }
            return vendorName;
        }

        /// <summary>
        /// The SMBIOS structure table, as the firmware hands it to the kernel (root only).
        /// </summary>
        private static IEnumerable<ManagementObject> RawSMBiosTables()
        {
            if (File.Exists(SmBiosTable))
            {
                yield return New(("SMBiosData", File.ReadAllBytes(SmBiosTable)));
            }
        }

        /// <summary>
        /// One object per populated memory device (SMBIOS type 17) of the SMBIOS table.
        /// </summary>
        private static IEnumerable<ManagementObject> PhysicalMemory()
        {
            byte[] table = File.Exists(SmBiosTable) ? File.ReadAllBytes(SmBiosTable) : Array.Empty<byte>();
            int at = 0;
            while (at + 1 < table.Length && table[at] != 127)
            {
                int next = at + table[at + 1];
                while (next + 1 < table.Length && (table[next] != 0 || table[next + 1] != 0))
                {
                    next++;
                }
                if (table[at] == 17 && table[at + 1] > 0x16 && BitConverter.ToUInt16(table, at + 0x0C) != 0)
                {
                    // WMI numbers DDR, DDR2 and DDR2 FB-DIMM two above SMBIOS; the rest alike.
                    byte smbiosType = table[at + 0x12];
                    yield return New(
                        ("MemoryType", (ushort)(smbiosType >= 0x12 && smbiosType <= 0x14 ? smbiosType + 2 : smbiosType)),
                        ("Speed", (uint)BitConverter.ToUInt16(table, at + 0x15)));
                }
                at = next + 2;
            }
        }

        /// <summary>
        /// Running processes; GetOwner writes the owner's user name and the machine name as domain.
        /// </summary>
        private static IEnumerable<ManagementObject> Processes()
        {
            foreach (string process in Directory.GetDirectories("/proc").Where(p => int.TryParse(Path.GetFileName(p), out _)))
            {
                string executable;
                try
                {
                    executable = new FileInfo(Path.Combine(process, "exe")).LinkTarget;
                }
                catch (Exception)
                {
                    executable = null;
                }
                ManagementObject obj = New(("ExecutablePath", executable));
                obj.Methods = (name, args) =>
                {
                    if (name != "GetOwner")
                    {
                        throw new NotSupportedException("Method not found: " + name);
                    }
                    string uid = Fields(File.ReadAllLines(Path.Combine(process, "status")), ':')["Uid"].Split('\t')[0];
                    args[0] = File.ReadLines("/etc/passwd").Select(l => l.Split(':')).FirstOrDefault(f => f.Length > 2 && f[2] == uid)?[0];
                    args[1] = Environment.MachineName;
                    return 0u;
                };
                yield return obj;
            }
        }
    }
}

// Stand-in for the managed graphics control wrapper (namespace ControlApi): Wrapper and the data
// types the light-sensor helper uses, answered by the graphics control library ControlLib, which
// the native stand-in (stubs/native/controllib.c) provides.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ControlApi
{
    /// <summary>
    /// A graphics adapter as the control library enumerates it.
    /// </summary>
    public class GfxAdapter
    {
        public int AdapterIndex { get; set; }
        public LUID AdapterId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A display output of an adapter.
    /// </summary>
    public class GfxDisplay
    {
        public int AdapterIndex { get; set; }
        public LUID AdapterId { get; set; }
    }

    /// <summary>
    /// The power optimisations an adapter's displays support.
    /// </summary>
    public class PowerOptimizationSettings
    {
        public bool Lace { get; set; }
    }

    /// <summary>
    /// A session with the control library: InitializeControlLibraryHandle opens it,
    /// GetAdaptersInfo enumerates the adapters, whose index the other calls take, and
    /// CloseControlLibraryHandle ends it.
    /// </summary>
    public class Wrapper
    {
        private const uint PowerOptimizationLace = 1u << 3;

        [StructLayout(LayoutKind.Sequential)]
        private struct InitArgs
        {
            public uint Size;
            public byte Version;
            public uint AppVersion;
            public uint Flags;
            public uint SupportedVersion;
            public Guid ApplicationUID;
        }

        /// <summary>
        /// The adapter properties up to the name; the library fills only what Size covers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct AdapterProperties
        {
            public uint Size;
            public byte Version;
            public IntPtr pDeviceID;
            public uint DeviceIdSize;
            public uint DeviceType;
            public uint SupportedSubfunctionFlags;
            public ulong DriverVersion;
            public ulong FirmwareMajor;
            public ulong FirmwareMinor;
            public ulong FirmwareBuild;
            public uint PciVendorId;
            public uint PciDeviceId;
            public uint RevId;
            public uint NumEusPerSubSlice;
            public uint NumSubSlicesPerSlice;
            public uint NumSlices;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public string Name;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PowerOptimizationCaps
        {
            public uint Size;
            public byte Version;
            public uint SupportedFeatures;
        }

        [DllImport("ControlLib")]
        private static extern uint ctlInit(ref InitArgs args, out IntPtr apiHandle);

        [DllImport("ControlLib")]
        private static extern uint ctlClose(IntPtr apiHandle);

        [DllImport("ControlLib")]
        private static extern uint ctlEnumerateDevices(IntPtr apiHandle, ref uint count, [Out] IntPtr[] devices);

        [DllImport("ControlLib")]
        private static extern uint ctlGetDeviceProperties(IntPtr device, ref AdapterProperties properties);

        [DllImport("ControlLib")]
        private static extern uint ctlEnumerateDisplayOutputs(IntPtr device, ref uint count, [Out] IntPtr[] outputs);

        [DllImport("ControlLib")]
        private static extern uint ctlGetPowerOptimizationCaps(IntPtr output, ref PowerOptimizationCaps caps);

        private IntPtr _apiHandle;
        private IntPtr[] _devices = Array.Empty<IntPtr>();

        /// <summary>
        /// The flag is the caller's option for the session; the stand-in has no use for it.
        /// </summary>
        public Wrapper(bool option = false)
        {
        }

        /// <summary>
        /// Opens the session; false when the library refuses it.
        /// </summary>
        public bool InitializeControlLibraryHandle()
        {
            var args = new InitArgs { Size = (uint)Marshal.SizeOf<InitArgs>(), ApplicationUID = Guid.NewGuid() };
            return ctlInit(ref args, out _apiHandle) == 0;
        }

        public void CloseControlLibraryHandle()
        {
            if (_apiHandle != IntPtr.Zero)
            {
                ctlClose(_apiHandle);
                _apiHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Every adapter the library reports, with its LUID and name; empty when it reports none.
        /// </summary>
        public List<GfxAdapter> GetAdaptersInfo()
        {
            var adapters = new List<GfxAdapter>();
            uint count = 0;
            if (ctlEnumerateDevices(_apiHandle, ref count, null) != 0)
            {
                return adapters;
            }
            _devices = new IntPtr[count];
            if (ctlEnumerateDevices(_apiHandle, ref count, _devices) != 0)
            {
                return adapters;
            }
            IntPtr luid = Marshal.AllocHGlobal(Marshal.SizeOf<LUID>());
            try
            {
                for (int i = 0; i < count; i++)
                {
                    var properties = new AdapterProperties { Size = (uint)Marshal.SizeOf<AdapterProperties>(), pDeviceID = luid, DeviceIdSize = (uint)Marshal.SizeOf<LUID>() };
                    if (ctlGetDeviceProperties(_devices[i], ref properties) == 0)
                    {
                        adapters.Add(new GfxAdapter { AdapterIndex = i, AdapterId = Marshal.PtrToStructure<LUID>(luid), Name = properties.Name });
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(luid);
            }
            return adapters;
        }

        /// <summary>
        /// The display outputs of every adapter GetAdaptersInfo found.
        /// </summary>
        public List<GfxDisplay> GetDisplaysInfo()
        {
            var displays = new List<GfxDisplay>();
            foreach (GfxAdapter adapter in GetAdaptersInfo())
            {
                foreach (IntPtr output in GetOutputs(adapter.AdapterIndex))
                {
                    displays.Add(new GfxDisplay { AdapterIndex = adapter.AdapterIndex, AdapterId = adapter.AdapterId });
                }
            }
            return displays;
        }

        /// <summary>
        /// LACE is supported when any display output of the adapter supports it.
        /// </summary>
        public PowerOptimizationSettings GetPowerOptimizationCaps(int adapterIndex)
        {
            var settings = new PowerOptimizationSettings();
            foreach (IntPtr output in GetOutputs(adapterIndex))
            {
                var caps = new PowerOptimizationCaps { Size = (uint)Marshal.SizeOf<PowerOptimizationCaps>() };
                if (ctlGetPowerOptimizationCaps(output, ref caps) == 0)
                {
                    settings.Lace |= (caps.SupportedFeatures & PowerOptimizationLace) != 0;
                }
            }
            return settings;
        }

        private IntPtr[] GetOutputs(int adapterIndex)
        {
            uint count = 0;
            if (adapterIndex < 0 || adapterIndex >= _devices.Length || ctlEnumerateDisplayOutputs(_devices[adapterIndex], ref count, null) != 0)
            {
                return Array.Empty<IntPtr>();
            }
            var outputs = new IntPtr[count];
            return ctlEnumerateDisplayOutputs(_devices[adapterIndex], ref count, outputs) == 0 ? outputs : Array.Empty<IntPtr>();
        }
    }
}

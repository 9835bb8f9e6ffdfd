using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Model
{
    /// <summary>
    /// The Vulkan loader's types that the version query passes, in the loader's layouts.
    /// </summary>
    public static class VulkanData
    {
        public enum StructureType : int
        {
            STRUCTURE_TYPE_APPLICATION_INFO = 0,
            STRUCTURE_TYPE_INSTANCE_CREATE_INFO = 1,
        }

        public enum Result : int
        {
            SUCCESS = 0,
        }

        /// <summary>
        /// VkApplicationInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct ApplicationInfo
        {
            public StructureType sType;
            public IntPtr pNext;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pApplicationName;
            public uint applicationVersion;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pEngineName;
            public uint engineVersion;
            public uint apiVersion;
        }

        /// <summary>
        /// VkInstanceCreateInfo. A class, so a parameter of this type passes a pointer to it; the
        /// application info and the name list it points to are unmanaged copies, freed with it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public sealed class InstanceCreateInfo
        {
            public StructureType sType;
            private IntPtr _pNext;
            public uint flags;
            private IntPtr _pApplicationInfo;
            public uint enabledLayerCount;
            private IntPtr _ppEnabledLayerNames;
            public uint enabledExtensionCount;
            private IntPtr _ppEnabledExtensionNames;

            ~InstanceCreateInfo()
            {
                if (_pApplicationInfo != IntPtr.Zero)
                {
                    Marshal.DestroyStructure<ApplicationInfo>(_pApplicationInfo);
                    Marshal.FreeHGlobal(_pApplicationInfo);
                }
                Marshal.FreeHGlobal(_ppEnabledExtensionNames);
            }

            /// <summary>
            /// No extension structures are chained; only null is taken.
            /// </summary>
            public object pNext
            {
                set { _pNext = value == null ? IntPtr.Zero : throw new NotSupportedException(nameof(pNext)); }
            }

            public ApplicationInfo pApplicationInfo
            {
                set
                {
                    _pApplicationInfo = Marshal.AllocHGlobal(Marshal.SizeOf<ApplicationInfo>());
                    Marshal.StructureToPtr(value, _pApplicationInfo, false);
                }
            }

            /// <summary>
            /// One block: the table of string pointers, then the UTF-8 strings it points to.
            /// </summary>
            public string[] ppEnabledExtensionNames
            {
                set
                {
                    byte[][] names = value.Select(name => Encoding.UTF8.GetBytes(name + "\0")).ToArray();
                    int at = IntPtr.Size * names.Length;
                    _ppEnabledExtensionNames = Marshal.AllocHGlobal(Math.Max(at + names.Sum(name => name.Length), 1));
                    for (int i = 0; i < names.Length; i++)
                    {
                        Marshal.Copy(names[i], 0, _ppEnabledExtensionNames + at, names[i].Length);
                        Marshal.WriteIntPtr(_ppEnabledExtensionNames, i * IntPtr.Size, _ppEnabledExtensionNames + at);
                        at += names[i].Length;
                    }
                }
            }
        }

        /// <summary>
        /// VkPhysicalDeviceProperties as the loader writes it (824 bytes); the device limits and
        /// sparse properties that follow the UUID are kept as bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct VkPhysicalDeviceProperties
        {
            public uint apiVersion;
            public uint driverVersion;
            public uint vendorID;
            public uint deviceID;
            public int deviceType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string deviceName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] pipelineCacheUUID;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 532)]
            public byte[] limitsAndSparseProperties;
        }
    }
}

/*
 * Loads the OpenCL loader library at run time and calls its two platform query functions through
 * delegates bound to their exported addresses, so nothing is linked to the library in advance.
 * GetVersion asks for the platform count, fetches the platform handles and reads each platform's
 * version string through Info until one matches "OpenCL major.minor". The result is cached in
 * clVersion, and the library is freed in the finally block whenever it was loaded.
 */
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation
{
    /// <summary>
    /// Reports the OpenCL version of the first platform the OpenCL loader lists, as "major.minor",
    /// or "0" when none can be read.
    /// </summary>
    public static class OpenCL
    {
        private const uint CL_PLATFORM_VERSION = 0x0901;

        /// <summary>
        /// Cached result; read again only when refresh is set.
        /// </summary>
        static string clVersion = string.Empty;

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int clGetPlatformIDs(uint numEntries, IntPtr[] platforms, out uint numPlatforms);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate int clGetPlatformInfo(IntPtr platform, uint paramName, UIntPtr paramValueSize, byte[] paramValue, out UIntPtr paramValueSizeRet);

        public static string GetVersion(bool refresh)
        {
            // Empty means nothing has been read yet; "0" is not empty, so a failed read is cached
            // as well.
            if (!refresh && !string.IsNullOrEmpty(clVersion))
            {
                return clVersion;
            }

            // Set before any work, so each early return and the exception path report "0".
            clVersion = "0";
            IntPtr hModule = IntPtr.Zero;
            try
            {
                hModule = NativeMethods.LoadLibrary("OpenCL.dll");
                // nameof yields the export names, so each delegate type's name must match its
                // export exactly.
                IntPtr getIDs = hModule != IntPtr.Zero ? NativeMethods.GetProcAddress(hModule, nameof(clGetPlatformIDs)) : IntPtr.Zero;
                IntPtr getInfo = hModule != IntPtr.Zero ? NativeMethods.GetProcAddress(hModule, nameof(clGetPlatformInfo)) : IntPtr.Zero;
                if (getIDs == IntPtr.Zero || getInfo == IntPtr.Zero)
                {
                    LoggingServices.Instance.WriteLine<PlatformCapability>("OpenCL library not found.", LogLevel.Info);
                    return clVersion;
                }

                var platformIDs = Marshal.GetDelegateForFunctionPointer<clGetPlatformIDs>(getIDs);
                var platformInfo = Marshal.GetDelegateForFunctionPointer<clGetPlatformInfo>(getInfo);
                // With zero entries and a null array the call only reports the count; a nonzero
                // return is an OpenCL error code.
                if (platformIDs(0, null, out uint count) != 0 || count == 0)
                {
                    return clVersion;
                }
                IntPtr[] platforms = new IntPtr[count];
                platformIDs(count, platforms, out count);

                // The first platform whose version matches wins; later platforms are not read.
                foreach (IntPtr platform in platforms)
                {
                    // The version reads "OpenCL <major>.<minor> <platform-specific information>".
                    Match version = Regex.Match(Info(platformInfo, platform, CL_PLATFORM_VERSION), @"^OpenCL (\d+\.\d+)");
                    if (version.Success)
                    {
                        clVersion = version.Groups[1].Value;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<PlatformCapability>("OpenCL - GetVersion. " + ex.Message + ex.InnerException, LogLevel.Error);
            }
            finally
            {
                if (hModule != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(hModule);
                }
            }

            return clVersion;
        }

        /// <summary>
        /// A platform's string property; empty when it cannot be read.
        /// </summary>
        private static string Info(clGetPlatformInfo platformInfo, IntPtr platform, uint paramName)
        {
            byte[] value = new byte[1024];
            // The buffer's length is passed as its capacity, and size comes back as the byte count
            // of the value, terminator included.
            if (platformInfo(platform, paramName, (UIntPtr)value.Length, value, out UIntPtr size) != 0)
            {
                return string.Empty;
            }
            // For "OpenCL 3.0 X" size is 13: twelve characters and a null, so 13 bytes are decoded
            // and TrimEnd drops the null; the Min keeps the count within the buffer.
            return Encoding.ASCII.GetString(value, 0, (int)Math.Min((ulong)size, (ulong)value.Length)).TrimEnd('\0');
        }
    }
}

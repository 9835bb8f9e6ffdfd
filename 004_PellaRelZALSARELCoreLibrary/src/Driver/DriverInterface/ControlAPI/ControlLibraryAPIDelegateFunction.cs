/*
 * Turns exports of ControlLib.dll into managed delegates, and declares direct P/Invoke bindings
 * for its init and device-enumeration calls. CAPILibrary<T> resolves an export of an already
 * loaded module by name. DelegateFunction binds ctlInit and ctlEnumerateDevices and builds the
 * handle array that the native call fills.
 */
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using System;
using System.Runtime.InteropServices;
namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.ControlAPI
{
    public static class CAPILibrary<T>
    {
        /// <summary>
        /// Returns default(T), which is null for a delegate type, if the handle is zero, the export
        /// is missing or the conversion throws. Only a thrown exception is logged, so callers must
        /// check the result.
        /// </summary>
        public static T GetDelegateFunction(IntPtr _hModule, string functionName)
        {
            // Create the default return value
            T delegateFunction;
            delegateFunction = default(T);

            try
            {
                // Get the function pointer
                if (_hModule != IntPtr.Zero)
                {
                    // A zero pointer means the export was not found, and the result stays at its
                    // default.
                    IntPtr functionPointer = NativeMethods.GetProcAddress(_hModule, functionName);
                    if (functionPointer != IntPtr.Zero)
                    {
                        // Marshal and return the delegate. 
                        // NOTE: we use Marshal.GetDelegateForFunctionPointer 
                        // because Marshal.PtrToStructure will not handle a delegate type.
                        delegateFunction = Marshal.GetDelegateForFunctionPointer<T>(functionPointer);
                    }
                    int retCode = Marshal.GetLastWin32Error();
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<ControlAPIWrapper>(
                $"GetDelegateFunction. Exception:{ex.Message}{ex.InnerException}",
                LogLevel.Error, null, LogFilters.None);
            }
            return delegateFunction;
        }
    }

    public class DelegateFunction
    {
        /// <summary>
        /// Control initialization
        /// </summary>
        [DllImport("ControlLib.dll", EntryPoint = "ctlInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern ctl_result_t ctlInit(ref ctl_init_args_t ctl_Init_Args, out IntPtr ctl_Api_Handle);

        /// <summary>
        /// Control enumerate devices
        /// </summary>
        public static ctl_result_t ctlEnumerateDevices(IntPtr ctl_Api_Handle, ref uint pCount, out IntPtr[] pDevices)
        {
            // The array is sized from the count on entry, so a count of 3 gives three slots to
            // fill. A count of 0 sends null and returns an empty array, even if the native call
            // writes a new count back.
            pDevices = new IntPtr[pCount];
            return ctlEnumerateDevicesNative(ctl_Api_Handle, ref pCount, pCount == 0 ? null : pDevices);
        }

        [DllImport("ControlLib.dll", EntryPoint = "ctlEnumerateDevices", CallingConvention = CallingConvention.Cdecl)]
        private static extern ctl_result_t ctlEnumerateDevicesNative(IntPtr ctl_Api_Handle, ref uint pCount, [In, Out] IntPtr[] pDevices);
    }
}

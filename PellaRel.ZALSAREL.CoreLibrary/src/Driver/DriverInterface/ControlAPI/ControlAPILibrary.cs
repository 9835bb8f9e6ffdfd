/*
 * Binds managed code to the native ControlLib.dll control library. CAPILibrary<T> turns a named
 * export of an already loaded module into a delegate of type T. DelegateFunction declares direct
 * Cdecl P/Invoke entry points for ctlInit and for device enumeration. The handle that ctlInit
 * returns is the handle that ctlEnumerateDevices takes as its first argument.
 */
using PellaRel.ZALSAREL.CoreLibrary.Device.Driver.Control.Setting;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.ControlAPI
{
    public static class CAPILibrary<T>
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="_hModule"></param>
        /// <param name="functionName"></param>
        /// <returns></returns>
        public static T GetDelegateFunction(IntPtr _hModule, string functionName)
        {

            // Returns default(T) when the module handle is zero, when the export is not found, or
            // when marshalling throws, so callers must test the result before invoking it.
            IntPtr funcHandle = IntPtr.Zero;
            T fp;
            fp = default(T);
            try
            {
                if (_hModule != IntPtr.Zero)
                {
                    funcHandle = NativeMethods.GetProcAddress(_hModule, functionName);
                    if (funcHandle != IntPtr.Zero)
                    {
                        // T must be a non-generic delegate type, or this throws and the catch
                        // below logs it.
                        fp = Marshal.GetDelegateForFunctionPointer<T>(funcHandle);
                    }
                    Marshal.GetLastWin32Error();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged under ControlAPIWrapper and not rethrown.
                LoggingServices.Instance.WriteLine<ControlAPIWrapper>("GetDelegateFunction. Exception:" + ex.Message + ex.InnerException, LogLevel.Error);
            }
            return fp;
        }
    }

    public class DelegateFunction
    {

        [DllImport("ControlLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ctl_result_t ctlInit(ref ctl_init_args_t ctl_Init_Args, out IntPtr ctl_Api_Handle);


        public static ctl_result_t ctlEnumerateDevices(IntPtr ctl_Api_Handle, ref uint pCount, out IntPtr[] pDevices)
        {
            // pCount is ref, so the native side may change it; the array keeps the length it had
            // on entry.
            pDevices = new IntPtr[pCount];
            // With pCount 0 the native side receives null instead of an empty array. A caller can
            // first pass 0 to learn the count, then call again so the [In, Out] array is filled.
            return ctlEnumerateDevicesNative(ctl_Api_Handle, ref pCount, pCount == 0 ? null : pDevices);
        }

        [DllImport("ControlLib.dll", EntryPoint = "ctlEnumerateDevices", CallingConvention = CallingConvention.Cdecl)]
        private static extern ctl_result_t ctlEnumerateDevicesNative(IntPtr ctl_Api_Handle, ref uint pCount, [In, Out] IntPtr[] pDevices);

    }
}

/*
 * Runs the COM handler classes from the command line and prints what they return. With CallIGCC it
 * pings an integer and a string, then prints the two fields of the returned object. Otherwise the
 * first argument picks one of four handlers, and the get or set method is called with the GUID
 * string and the hex-decoded input bytes. The error code and the bytes are then printed through
 * Print. Exit code 0 follows a call, and 2 follows bad usage or an unknown handler.
 */
using System;
using System.Linq;
using PellaRel.ZALSAREL.COMLibrary;
using PellaRel.ZALSAREL.COMLibrary.D3D;
using PellaRel.ZALSAREL.COMLibrary.Display;
using PellaRel.ZALSAREL.COMLibrary.Power;
using PellaRel.ZALSAREL.COMLibrary.System;

namespace PellaRel.ZALSAREL.COMLibrary.Example
{
    /// <summary>
    /// Plays the program that calls the COM library: creates the handler named on the command line
    /// and prints what it returns.
    ///   Example CallIGCC &lt;int&gt; &lt;string&gt;
    ///   Example Display|System|Power|D3D get|set &lt;GUID&gt; [input bytes in hex]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // This branch is tested before the get/set usage check because its second argument is
            // an integer, not get or set.
            if (args.Length >= 3 && args[0] == "CallIGCC")
            {
                ICallIGCC call = new CallIGCC();
                Console.WriteLine(call.PingInt(int.Parse(args[1])));
                Console.WriteLine(call.PingString(args[2]));
                // The cast assumes CallObjectFunction returns a CallIGCC.CallObject; any other
                // type throws InvalidCastException.
                CallIGCC.CallObject obj = (CallIGCC.CallObject)call.CallObjectFunction();
                Console.WriteLine($"{obj.IValue}/{obj.SValue}");
                return 0;
            }
            if (args.Length < 3 || (args[1] != "get" && args[1] != "set"))
            {
                Console.Error.WriteLine("usage: Example CallIGCC <int> <string> | Example Display|System|Power|D3D get|set <GUID> [hex bytes]");
                return 2;
            }

            bool get = args[1] == "get";
            string guid = args[2];
            // The arguments after the GUID are joined before decoding, so "0a 0b" and "0a0b" both
            // give two bytes, and no arguments give an empty array. An odd digit count or a
            // non-hex character makes FromHexString throw.
            byte[] input = Convert.FromHexString(string.Concat(args.Skip(3)));
            byte[] result;
            int errorCode;
            switch (args[0])
            {
                case "Display":
                    IIGCCDisplayHandler display = new IGCCDisplayHandler();
                    result = get ? display.GetDisplayData(guid, input, out errorCode) : display.SetDisplayData(guid, input, out errorCode);
                    break;
                case "System":
                    IIGCCSystemHandler system = new IGCCSystemHandler();
                    result = get ? system.GetSystemData(guid, input, out errorCode) : system.SetSystemData(guid, input, out errorCode);
                    break;
                case "Power":
                    IIGCCPowerHandler power = new IGCCPowerHandler();
                    result = get ? power.GetPowerData(guid, input, out errorCode) : power.SetPowerData(guid, input, out errorCode);
                    break;
                case "D3D":
                    IIGCCD3DHandler d3d = new IGCCD3DHandler();
                    result = get ? d3d.GetD3DData(guid, input, out errorCode) : d3d.SetD3DData(guid, input, out errorCode);
                    break;
                default:
                    Console.Error.WriteLine($"unknown handler {args[0]}");
                    return 2;
            }

            Console.WriteLine($"errorCode: {errorCode}");
            Print(result);
            return 0;
        }

        /// <summary>
        /// The returned bytes in hex, 32 a line with their offset; the trailing zero bytes of the
        /// fixed-size records are left off and counted.
        /// </summary>
        private static void Print(byte[] data)
        {
            if (data == null)
            {
                Console.WriteLine("bytes: null");
                return;
            }
            // end becomes one past the last non-zero byte. For example, 01 00 00 gives end 1 and
            // reports 2 trailing zeros. An all-zero array gives end 0, so no lines print.
            int end = data.Length;
            while (end > 0 && data[end - 1] == 0)
            {
                end--;
            }
            Console.WriteLine($"bytes: {data.Length} ({data.Length - end} trailing zero bytes not shown)");
            bool skipped = false;
            for (int i = 0; i < end; i += 32)
            {
                // A run of all-zero lines prints as one "*", as hexdump does.
                int count = Math.Min(32, end - i);
                // Trailing zeros are already cut off, so only runs in the middle can match.
                // skipped resets on a non-zero line, so each separate run gets its own "*".
                if (data.Skip(i).Take(count).All(b => b == 0))
                {
                    if (!skipped)
                    {
                        Console.WriteLine("*");
                    }
                    skipped = true;
                    continue;
                }
                skipped = false;
                // The offset prints as six lowercase hex digits and the bytes as uppercase hex
                // with no separators; the last line may hold fewer than 32 bytes.
                Console.WriteLine($"{i:x6}: {Convert.ToHexString(data, i, count)}");
            }
        }
    }
}

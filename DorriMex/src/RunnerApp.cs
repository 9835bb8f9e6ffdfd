using System.Collections.Generic;
using System;
using TELVIRIX.Core.TELVIRIX;
using TELVIRIX.Core.Common;
using TELVIRIX.CommonLib;

namespace DorriMex
{
    /// <summary>
    /// Turns "name:value" options into properties. Parsed is true only when a non-blank method name
    /// was given and every env and storage value names an enum member.
    /// </summary>
    class ArgsParser
    {
        // Method to divine
        public string Method { get; set; }
        // method argument
        public object[] Args { get; set; }
        // cache file path
        public string CacheFilePath { get; set; }
        // Environment to use
        public TELVIRIXEnvironment Environment { get; set; }
        // Storage location to read/write
        public TELVIRIXStorageLocation StorageLocation { get; set; }
        // Whether all mandatory args are set
        internal bool Parsed { get; set; }


        internal ArgsParser(IEnumerable<string> args)
        {
            List<string> argsList = new List<string>();
            bool success;
            foreach (string arg in args)
            {
                // Only the first letter is checked, so "method:", "meta:" or "m:" all set the
                // method; an empty argument throws IndexOutOfRangeException here before Main can
                // return -1.
                switch (arg.ToLower()[0])
                {
                    // Arg using format method:<methodName>
                    case 'm':
                        string methodName = SplitArg(arg);
                        success = CheckMethodName(methodName);
                        
                        // If there's no method name then return before setting Parsed to true
                        if (!success) return;
                        break;

                    // Arg using format args:<arg> Can be called multiple times
                    case 'a':
                        argsList.Add(SplitArg(arg));
                        break;

                    // Arg using format cache:<cache> This will be used as the first argument before anything passed as "arg"
                    case 'c':
                        CacheFilePath = SplitArg(arg);
                        break;

                    // Arg using format env:<TEST/LIVE>
                    case 'e':
                        success = Enum.TryParse<TELVIRIXEnvironment>(SplitArg(arg), true, out var env);
                        if (success)
                        {
                            Environment = env;
                        }
                        else
                        {
                            Parsed = false;
                            return;
                        }
                        break;

                    // Arg using format storage:<LTA/SQL>
                    case 's':
                        success = Enum.TryParse<TELVIRIXStorageLocation>(SplitArg(arg), true,  out var location);
                        if (success)
                        {
                            StorageLocation = location;
                        }
                        else
                        {
                            Parsed = false;
                            return;
                        }
                        break;

                    // Arg using format batch:<path to a text file of commands>
                    // Not implemented yet
                    case 'b':
                        break;

                    // Arg using format debug:<bool> Enable/disable debug auditing
                    // Not implemented yet
                    case 'd':
                        break;
                }
            }

            // Without a method Parsed stays false, so Main returns -1 even when every other option
            // was valid.
            if (Method == null) return;

            // Get all set parameters, `args:` with nothing after the colon will end up in an empty string in the output,
            // remove arguments that are only whitespace
            argsList.RemoveAll(string.IsNullOrWhiteSpace);
            Args = argsList.ToArray();
            Parsed = true;
        }

        private bool CheckMethodName(string methodName)
        {
            if (string.IsNullOrWhiteSpace(methodName)) return false;

            Method = methodName;
            return true;
        }

        private static string SplitArg(string s)
        {
            // Splitting into at most two parts keeps later colons in the value, so "args:C:\x"
            // gives "C:\x". An argument without a colon gives null.
            return s.Contains(":") ? s.Split(new[] { ':' }, 2)[1] : null;
        }
    }


    class Program
    {
        internal static int Main(string[] args)
        {
            ArgsParser parsedArgs = new ArgsParser(args);
            
            // Don't return until we check all args are good
            if (!parsedArgs.Parsed) return -1;

            // Environment and StorageLocation keep their enum defaults (value 0) when "env:" or
            // "storage:" is never passed.
            TelvirixConfiguration config = new TelvirixConfiguration(parsedArgs.Environment, null, parsedArgs.StorageLocation);
            TELVIRIX.Core.TELVIRIX.TELVIRIXManager mgr = new TELVIRIX.Core.TELVIRIX.TELVIRIXManager(config);

            // Add cache file to the beginning of args if defined
            if (!string.IsNullOrWhiteSpace(parsedArgs.CacheFilePath)) parsedArgs.Args = AddCacheFileToArgs(parsedArgs);

            // Invoke desired method and return the int value as the exit code
            return Exit(InvokeMethod(mgr, parsedArgs.Method, parsedArgs.Args)); 
        }

        // Datastore methods only take specific argument types and this provides the flexibility needed to invoke all the methods we need.
        public static IntPtr InvokeMethod(TELVIRIXManager manager, string methodName, object[] args)
        {
            try
            {
                Type[] types = new Type[args.Length];
                for (var i = 0; i < args.Length; i++) 
                    // All arguments have to be string, this way all the methods we need to use can be invoked
                    types[i] = typeof(string);

                // Return an IntPtr whatever answer is, or error or invalid method name.
                object invocationResult = manager.GetType().GetMethod(methodName, types)?.Invoke(manager, args);
                if (invocationResult == null) return new IntPtr(-1);
                // The unboxing cast only succeeds when the invoked method returns IntPtr; any
                // other return type throws and the catch turns it into -1.
                return (IntPtr)invocationResult;
            }
            catch (Exception)
            {
                return new IntPtr(-1);
            }
        }

        private static object[] AddCacheFileToArgs(ArgsParser parsedArgs)
        {
            List<object> argsList = new List<object>();
            
            // Add cache to the beginning of the args list
            argsList.Add(parsedArgs.CacheFilePath);
            // The cache path is always the first element, so the chosen method must take it as its
            // first string parameter.
            argsList.AddRange(parsedArgs.Args);
            
            return argsList.ToArray();
        }

        // Exit with the process' exit code being the resulting int value of whatever the method invoked returned
        private static int Exit(IntPtr result)
        {
            // The process ends here, so the return below is never reached; it exists only to
            // satisfy the int signature. ToInt32 throws OverflowException for a 64-bit value
            // outside the int range.
            Environment.Exit(result.ToInt32());
            return result.ToInt32();
        }
    }
}

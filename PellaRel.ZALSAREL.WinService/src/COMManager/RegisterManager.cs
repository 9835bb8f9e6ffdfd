/*
 * Registers and unregisters a .NET assembly file for COM in two separate parts.
 * RegistrationServices adds or removes the assembly's class registrations. The type-library
 * methods export the assembly to a .tlb next to it and register that file, or unregister the
 * library by the assembly's Guid attribute and version. Is32Bits and Is64Bits check the pointer
 * size of the running process, not the OS, to choose 32- or 64-bit export and SYSKIND. A false
 * result means an API reported failure or the pointer size was not recognized. Exceptions are
 * rethrown as a plain Exception whose message starts with the method name.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;

namespace PellaRel.ZALSAREL.WinService.COMManager
{
    public class RegisterManager
    {
        // All verbose outputs should be controlled by this member
        public bool m_bVerbose;
        /// <summary>
        /// Set on each call to PerformTypeLibraryCreationAndRegistration and handed to the
        /// converter so it can resolve referenced assemblies.
        /// </summary>
        private ITypeLibExporterNotifySink m_pITypeLibExporterNotifySink;

        // Register the COM visible types to make them accessible to the specified COM component.
        public bool PerformAssemblyRegistration(string path, bool bCodeBase)
        {
            try
            {
                Boolean bResult = false;
                RegistrationServices regAssembly = new RegistrationServices();
                Assembly assembly = Assembly.LoadFrom(path);

                // SetCodeBase makes the registration record the assembly's file location, so COM
                // can load it from that path.
                AssemblyRegistrationFlags flags = (bCodeBase) ? AssemblyRegistrationFlags.SetCodeBase : AssemblyRegistrationFlags.None;

                // Returns false when the assembly has no types that can be registered; that case
                // falls through to the final return false.
                bResult = regAssembly.RegisterAssembly(assembly, flags);

                if (bResult)
                {
                    return true;
                }
            }
            catch (Exception exc)
            {
                // Only the message and the inner exception text carry over; the original exception
                // is not attached as InnerException.
                throw new Exception("PerformAssemblyRegistration failed. Error: " + exc.Message + exc.InnerException);
            }

            return false;
        }

        /// <summary>
        /// Create the type library of a given .NET assembly path of .DLL and register the library
        /// </summary>
        /// <param name="strTargetAssemblyFilePath">.NET assembly path</param>
        public bool PerformTypeLibraryCreationAndRegistration(string strTargetAssemblyFilePath)
        {
            try
            {
                // Create an instance of ITypeLibExporterNotifySink
                string notificationTypeStr = "PellaRel.IGCC.WinService.COMManager.ConversionEventManager, PellaRel.IGCC.WinService.COMManager";
                Type managerType = typeof(ConversionEventManager);
                if (managerType == null)
                {
                    return false;
                }

                // The boolean argument makes Activator pick ConversionEventManager's one-argument
                // constructor.
                m_pITypeLibExporterNotifySink = (ITypeLibExporterNotifySink)Activator.CreateInstance(managerType, new object[] { m_bVerbose });

                if (m_pITypeLibExporterNotifySink == null)
                {
                    return false;
                }

                // Generate a type library path based on the assembly's file name and physical path
                String strPath = Path.GetDirectoryName(strTargetAssemblyFilePath);
                String strName = Path.GetFileNameWithoutExtension(strTargetAssemblyFilePath);
                // Example: C:\svc\Core.dll gives C:\svc\Core.tlb; a relative path without a
                // directory gives "\Core.tlb".
                String strTlbFilePath = strPath + "\\" + strName + ".tlb";

                TypeLibConverter tlbConverter = new TypeLibConverter();
                Assembly assembly = Assembly.LoadFrom(strTargetAssemblyFilePath);

                // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so the exported
                // library matches the bitness of the running service.
                TypeLibExporterFlags eDestPlatformType;
                // x86 specified platform
                if (Is32Bits())
                {
                    eDestPlatformType = TypeLibExporterFlags.ExportAs32Bit;
                }
                // x86_64 specified platform
                else if (Is64Bits())
                {
                    eDestPlatformType = TypeLibExporterFlags.ExportAs64Bit;
                }
                // Machine Neutral
                else
                {
                    return false;
                }

                // During conversion the sink's ResolveRef exports and registers each referenced
                // assembly first.
                ICreateTypeLib objICreateTypeLib = (ICreateTypeLib)tlbConverter.ConvertAssemblyToTypeLib(assembly, strTlbFilePath, eDestPlatformType, m_pITypeLibExporterNotifySink);
                objICreateTypeLib.SaveAllChanges();
                objICreateTypeLib.SaveAllChanges();

                System.Runtime.InteropServices.ComTypes.ITypeLib tlb = (System.Runtime.InteropServices.ComTypes.ITypeLib)objICreateTypeLib;

                // The value is an HRESULT; only 0 returns true, and any other value falls through
                // to false.
                UInt32 result = RegisterLibs.RegisterTypeLib(tlb, strTlbFilePath, null);

                if (result == 0)
                {
                    return true;
                }
            }
            catch(Exception exc)
            {
                throw new Exception("PerformTypeLibCreationAndRegistration failed. Error: " + exc.Message + exc.InnerException);                
            }

            return false;
        }

        /// <summary>
        /// Unregister the assembly
        /// </summary>
        /// <param name="strTargetAssemblyFilePath">.NET assembly path</param>
        public bool PerformAssemblyUnregistration(string strTargetAssemblyFilePath)
        {
            try
            {
                RegistrationServices regAssembly = new RegistrationServices();
                Assembly assembly = Assembly.LoadFrom(strTargetAssemblyFilePath);

                Boolean bResult = false;
                // Returns false when the assembly had no types to unregister.
                bResult = regAssembly.UnregisterAssembly(assembly);

                if (bResult)
                {
                    return true;
                }
            }
            catch(Exception exc)
            {
                throw new Exception("PerformAssemblyUnregistration failed. Error: " + exc.Message + exc.InnerException);                
            }

            return false;
        }

        public bool PerformTypeLibUnRegistration(string strTargetAssemblyFilePath)
        {
            try
            {
                Assembly assembly = Assembly.LoadFrom(strTargetAssemblyFilePath);
                Version libVersion = assembly.GetName().Version;
                // Indexing [0] throws when the assembly has no GuidAttribute; that exception is
                // rethrown with this method's prefix.
                GuidAttribute att = (GuidAttribute)assembly.GetCustomAttributes(typeof(GuidAttribute), false)[0];
                Guid guid = new Guid(att.Value);

                System.Runtime.InteropServices.ComTypes.SYSKIND eSysKind;

                // x86 specified platform
                if (Is32Bits())
                {
                    eSysKind = System.Runtime.InteropServices.ComTypes.SYSKIND.SYS_WIN32;
                }
                // x86_64 specified platform
                else if (Is64Bits())
                {
                    eSysKind = System.Runtime.InteropServices.ComTypes.SYSKIND.SYS_WIN64;
                }
                // Machine Neutral
                else
                {
                    return false;
                }

                UInt32 result = RegisterLibs.UnRegisterTypeLib(ref guid, (ushort)(libVersion.Major), (ushort)(libVersion.Minor), 0, eSysKind);

                if (result == 0)
                {
                    return true;
                }

                return false;
            }
            catch(Exception exc)
            {
                throw new Exception("PerformTypeLibUnRegistration failed. Error: " + exc.Message + exc.InnerException);
            }
        }

        /// <summary>
        /// Checks the pointer size of the running process; Is64Bits is the 8-byte counterpart.
        /// </summary>
        public static bool Is32Bits()
        {
            if (IntPtr.Size == 4)
            {
                return true;
            }

            return false;
        }

        public static bool Is64Bits()
        {
            if (IntPtr.Size == 8)
            {
                return true;
            }

            return false;
        }
    }
}

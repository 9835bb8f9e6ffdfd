/*
 * Implements the callback sink that TypeLibConverter notifies while exporting an assembly to a COM
 * type library. ReportEvent drops every exporter event. ResolveRef is called for an assembly that
 * the exported one references. It exports that assembly to a .tlb file beside it, saves the file
 * and registers it through RegisterLibs, then returns the registered library. The export format
 * follows the process pointer size reported by RegisterManager. Every failure path returns null
 * instead of throwing.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;

namespace PellaRel.ZALSAREL.WinService.COMManager
{
    public class ConversionEventManager : ITypeLibExporterNotifySink
    {
        private bool m_bVerbose;

        public ConversionEventManager()
        {
            // Do Nothing
        }

        /// <summary>
        /// The flag passed here comes from RegisterManager, which creates this sink through
        /// Activator.
        /// </summary>
        public ConversionEventManager(bool bVerbose)
        {
            m_bVerbose = bVerbose;
        }

        // Method implementations for ITypeLibExporterNotifySink
        public void ReportEvent(ExporterEventKind eventKind, int eventCode, string eventMsg)
        {
            // Do Nothing
        }

        /// <summary>
        /// Returns null when the assembly is null, when the pointer size is neither 4 nor 8 bytes,
        /// or when conversion, saving or registration fails; the outer catch maps any other
        /// exception to null as well.
        /// </summary>
        public Object ResolveRef(Assembly assembly)
        {
            try
            {
                if (assembly == null)
                {
                    return null;
                }

                String strPath = Path.GetDirectoryName(assembly.Location);
                String strName = Path.GetFileNameWithoutExtension(assembly.Location);
                // Example: an assembly loaded from C:\app\Lib.dll gives C:\app\Lib.tlb.
                String strTlbFilePath = strPath + "\\" + strName + ".tlb";

                TypeLibConverter tlbConverter = new TypeLibConverter();
                // A fresh sink is passed on, so assemblies referenced by this one are resolved
                // through this same method.
                ConversionEventManager eventManager = new ConversionEventManager();

                TypeLibExporterFlags eDestPlatformType;
                // x86 specified platform
                if (RegisterManager.Is32Bits())
                {
                    eDestPlatformType = TypeLibExporterFlags.ExportAs32Bit;
                }
                // x86_64 specified platform
                else if (RegisterManager.Is64Bits())
                {
                    eDestPlatformType = TypeLibExporterFlags.ExportAs64Bit;
                }
                // Machine Neutral
                else
                {
                    return null;
                }

                ICreateTypeLib objICreateTypeLib = null;
                try
                {
                    objICreateTypeLib = (ICreateTypeLib)tlbConverter.ConvertAssemblyToTypeLib(assembly, strTlbFilePath, eDestPlatformType, eventManager);
                }
                catch(Exception)
                {
                    return null;
                }
                try
                {
                    // The library is written to disk before it is registered, because registration
                    // is given the path of the file.
                    objICreateTypeLib.SaveAllChanges();
                }
                catch(Exception)
                {
                    return null;
                }

                System.Runtime.InteropServices.ComTypes.ITypeLib tlb = (System.Runtime.InteropServices.ComTypes.ITypeLib)objICreateTypeLib;

                // The value is an HRESULT: 0 means success, and any other value makes the method
                // return null.
                UInt32 result = RegisterLibs.RegisterTypeLib(tlb, strTlbFilePath, null);

                if (result != 0)
                {
                    return null;
                }
                return tlb;
            }
            catch(Exception)
            {
                return null;
            }
        }
    }

}

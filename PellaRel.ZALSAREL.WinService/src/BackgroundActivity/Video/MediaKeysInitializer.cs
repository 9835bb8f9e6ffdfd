/*
 * Makes sure a registry key under HKEY_LOCAL_MACHINE exists by creating it when opening it returns
 * null, and logs any exception as critical instead of throwing.
 */
using Microsoft.Win32;
using PellaRel.ZALSAREL.CoreLibrary.Logging;
using System.Threading.Tasks;
using LogLevel = IXROREL.CommonLibrary.Logging.LogLevel;
using System;

namespace PellaRel.ZALSAREL.WinService.BackgroundActivity.Video
{
    public class MediaKeysInitializer
    {
        public async Task Invoke()
        {
            try
            {
                // This opens the key read-only just to test whether it exists; an existing key is
                // left untouched, so repeated calls change nothing.
                if (Registry.LocalMachine.OpenSubKey(
                    @"SOFTWARE\Intel\Display\igfxcui\MediaKeys") == null)
                {
                    // CreateSubKey also creates any missing parent keys, and writing under
                    // HKEY_LOCAL_MACHINE needs administrative rights.
                    Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Intel\Display\igfxcui\MediaKeys",
                        RegistryKeyPermissionCheck.ReadWriteSubTree);
                }
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<MediaKeysInitializer>(
                    "Invoke. Exception:" + ex.Message + ex.InnerException,
                    LogLevel.Critical,
                    null,
                    LogFilters.None
                );
            }
        }
    }
}

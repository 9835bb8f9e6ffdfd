/*
 * Provides two static helpers. One wraps an integer code in a ReturnData and turns it into bytes
 * through DriverInterface<ReturnData>.GetByteArray. The other checks whether the current Windows
 * identity belongs to the built-in Administrators role.
 */
using PellaRel.ZALSAREL.CoreLibrary.Cache;
using PellaRel.ZALSAREL.CoreLibrary.Constants;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.PlatformFunctions;
using System.Security.Principal;

namespace PellaRel.ZALSAREL.CoreLibrary.Util;

public static class COMUtil
{
    public static byte[] GetCode(int code) => DriverInterface<ReturnData>.GetByteArray(new ReturnData() { Code = code});

    public static bool IsUserAdministrator()
    {
        try
        {
            //get the currently logged in user
            var identity   = WindowsIdentity.GetCurrent();
            var principal  = new WindowsPrincipal(identity);

            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
        catch (UnauthorizedAccessException)
        {
            // Any failure while reading the identity or its roles is reported as not an
            // administrator rather than thrown.
            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }
}

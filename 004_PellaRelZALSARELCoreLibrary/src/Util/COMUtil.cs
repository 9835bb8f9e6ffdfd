/*
 * Turns a numeric result code into the byte array form that DriverInterface produces, and checks
 * whether the current Windows user is in the built-in Administrators role.
 */
using System;
using PellaRel.ZALSAREL.CoreLibrary.Constants;
using PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface;
using PellaRel.ZALSAREL.CoreLibrary.Video.Model;
using System.Security.Principal;
using System.Security;

namespace PellaRel.ZALSAREL.CoreLibrary.Util
{
    public static class COMUtil
    {
        public static byte[] GetCode(int code)
        {
            ReturnData retData = new ReturnData();
            retData.Code = code;
            // GetByteArray returns an object, so this cast throws InvalidCastException if it is
            // not a byte array.
            return (byte[])DriverInterface<ReturnData>.GetByteArray(retData);
        }

        /// <summary>
        /// The byte form of an ErrorCode, as GetCode(int) packs it.
        /// </summary>
        public static byte[] GetCode(ErrorCode code)
        {
            return GetCode((int)code);
        }

        /// <summary>
        /// Any exception while reading the identity or role yields false instead of propagating.
        /// </summary>
        public static bool IsUserAdministrator()
        {
            bool isAdmin;
            try
            {
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException ex)
            {
                isAdmin = false;
            }
            catch (Exception ex)
            {
                isAdmin = false;
            }
            return isAdmin;
        }
    }
}

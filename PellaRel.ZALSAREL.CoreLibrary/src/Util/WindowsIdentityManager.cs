using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Principal;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using PellaRel.ZALSAREL.CoreLibrary.Logging;

namespace PellaRel.ZALSAREL.CoreLibrary.Util
{
    /// <summary>
    /// The users logged on to this machine, as the service sees them: the identity behind the
    /// token of each session that has a user.
    /// </summary>
    public class WindowsIdentityManager
    {
        /// <summary>
        /// One identity per session with a logged-on user (active or disconnected); sessions
        /// without a user give no token and are skipped. Empty when the sessions cannot be listed.
        /// </summary>
        public static List<WindowsIdentity> GetLoggedOnUsers()
        {
            List<WindowsIdentity> users = new List<WindowsIdentity>();
            if (!NativeMethods.WTSEnumerateSessions(IntPtr.Zero, 0, 1, out IntPtr sessions, out int count))
            {
                LoggingServices.Instance.WriteLine<WindowsIdentityManager>("GetLoggedOnUsers. WTSEnumerateSessions error:" + Marshal.GetLastWin32Error(), LogLevel.Error);
                return users;
            }
            try
            {
                int size = Marshal.SizeOf<WTS_SESSION_INFO>();
                for (int i = 0; i < count; i++)
                {
                    WTS_SESSION_INFO session = Marshal.PtrToStructure<WTS_SESSION_INFO>(sessions + i * size);
                    if (!NativeMethods.WTSQueryUserToken(session.SessionId, out IntPtr token))
                    {
                        continue;
                    }
                    try
                    {
                        users.Add(new WindowsIdentity(token));
                    }
                    finally
                    {
                        NativeMethods.CloseHandle(token);
                    }
                }
            }
            finally
            {
                NativeMethods.WTSFreeMemory(sessions);
            }
            return users;
        }
    }
}

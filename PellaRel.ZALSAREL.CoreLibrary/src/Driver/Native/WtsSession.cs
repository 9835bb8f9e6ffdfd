using System;
using System.Runtime.InteropServices;

namespace PellaRel.ZALSAREL.CoreLibrary.Driver.Native
{
    /// <summary>
    /// One session as WTSEnumerateSessions lists it: its id, its window station name and its
    /// connect state (0 active, 4 disconnected).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WTS_SESSION_INFO
    {
        public uint SessionId;
        public IntPtr pWinStationName;
        public int State;
    }
}

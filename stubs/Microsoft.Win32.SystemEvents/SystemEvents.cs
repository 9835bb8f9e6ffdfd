// Stand-in for Microsoft.Win32.SystemEvents (power and session notifications of the Windows message
// loop), with the members the service uses. Here POSIX signals raise them:
//   SIGTSTP -> PowerModeChanged Suspend (and the process is not stopped),
//   SIGCONT -> PowerModeChanged Resume,
//   SIGUSR1 -> SessionSwitch SessionUnlock.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Win32
{
    public enum PowerModes
    {
        Resume = 1,
        StatusChange = 2,
        Suspend = 3
    }

    public enum SessionSwitchReason
    {
        RemoteConnect = 3,
        SessionUnlock = 8
    }

    public class PowerModeChangedEventArgs : EventArgs
    {
        public PowerModeChangedEventArgs(PowerModes mode)
        {
            Mode = mode;
        }

        public PowerModes Mode { get; }
    }

    public class SessionSwitchEventArgs : EventArgs
    {
        public SessionSwitchEventArgs(SessionSwitchReason reason)
        {
            Reason = reason;
        }

        public SessionSwitchReason Reason { get; }
    }

    public static class SystemEvents
    {
        private const int SIGUSR1 = 10;

        // Kept for the life of the process: a collected registration stops handling its signal.
        private static readonly PosixSignalRegistration[] s_registrations =
        {
            PosixSignalRegistration.Create(PosixSignal.SIGTSTP, context => Raise(context, PowerModes.Suspend)),
            PosixSignalRegistration.Create(PosixSignal.SIGCONT, context => Raise(context, PowerModes.Resume)),
            PosixSignalRegistration.Create((PosixSignal)SIGUSR1, context =>
            {
                context.Cancel = true;
                SessionSwitch?.Invoke(null, new SessionSwitchEventArgs(SessionSwitchReason.SessionUnlock));
            })
        };

        public static event EventHandler<PowerModeChangedEventArgs> PowerModeChanged;

        public static event EventHandler<SessionSwitchEventArgs> SessionSwitch;

        private static void Raise(PosixSignalContext context, PowerModes mode)
        {
            context.Cancel = true;
            PowerModeChanged?.Invoke(null, new PowerModeChangedEventArgs(mode));
        }
    }
}

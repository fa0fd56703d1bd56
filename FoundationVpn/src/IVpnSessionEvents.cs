using System;
using Foundation.Common;

namespace Foundation.Vpn
{
    /// <summary>
    /// What happens to VPN sessions: started, restarted, ended, broken, given up, failed.
    /// </summary>
    public interface IVpnSessionEvents
    {
        event EventHandler<ValueEventArgs<IVpnConnectionInfo>> SessionStarted;

        event EventHandler<ValueEventArgs<IVpnConnectionInfo>> SessionRestarted;

        event EventHandler<ValueEventArgs<IVpnConnectionInfo>> SessionEnded;

        event EventHandler<ValueEventArgs<IVpnConnectionInfo>> ConnectionBroken;

        /// <summary>
        /// Raised with the reason when a session is ended without being asked to.
        /// </summary>
        event EventHandler<ValueEventArgs<Reason>> SessionAutoTerminated;

        event EventHandler<FailedToConnectEventArgs> FailedToConnect;
    }

    public sealed class FailedToConnectEventArgs : EventArgs
    {
        public FailedToConnectEventArgs(string protocol, VpnLocation virtualLocation, Reason reason, Exception exception)
        {
            Protocol = protocol;
            VirtualLocation = virtualLocation;
            Reason = reason;
            Exception = exception;
        }

        public string Protocol { get; }

        public VpnLocation VirtualLocation { get; }

        public Reason Reason { get; }

        public Exception Exception { get; }
    }
}

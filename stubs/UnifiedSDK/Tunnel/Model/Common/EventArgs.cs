// Stand-in for the VPN SDK's event argument types (UnifiedSDK.Tunnel.Model.Common).
using System;
using UnifiedSDK.Core.Model.Enums;

namespace UnifiedSDK.Tunnel.Model.Common
{
    /// <summary>
    /// Bytes received and sent through the tunnel since it connected.
    /// </summary>
    public class TrafficCountersEventArgs : EventArgs
    {
        public TrafficCountersEventArgs(long rx, long tx)
        {
            Rx = rx;
            Tx = tx;
        }

        public long Rx { get; }

        public long Tx { get; }
    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(OperationalState state, int tunnelAdapterIndex)
        {
            State = state;
            TunnelAdapterIndex = tunnelAdapterIndex;
        }

        public OperationalState State { get; }

        /// <summary>Index of the tunnel's network adapter; 0 while there is none.</summary>
        public int TunnelAdapterIndex { get; }
    }

    public class ModuleStateChangedEventArgs : EventArgs
    {
        public ModuleStateChangedEventArgs(UnifiedSDK.Tunnel.Model.State state)
        {
            State = state;
        }

        public UnifiedSDK.Tunnel.Model.State State { get; }
    }
}

/*
 * Translates engine VpnState values to the ConnectionState reported over RPC; WaitingForNetwork is
 * shown as Connecting, and any unmapped value throws InvalidEnumArgumentException, which also
 * surfaces through the connection service's state property and state change event.
 */
using System.ComponentModel;
using Foundation.Vpn;
using ConnectionState = Suite.Common.Vpn.ConnectionState;


namespace Suite.Service.Vpn.Connection
{
    internal static class VpnStateExtensions
    {
        public static ConnectionState ToRpc(this VpnState state)
        {
            switch (state)
            {
                case VpnState.Disconnected: return ConnectionState.Disconnected;
                case VpnState.Connected: return ConnectionState.Connected;
                case VpnState.Connecting: return ConnectionState.Connecting;
                case VpnState.Disconnecting: return ConnectionState.Disconnecting;
                case VpnState.WaitingForNetwork: return ConnectionState.Connecting;
                default:
                    throw new InvalidEnumArgumentException("Unknown VPN state " + state);
            }
        }
    }
}

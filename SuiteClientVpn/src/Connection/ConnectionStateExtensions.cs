/*
 * Translates the service-side connection state enum into the client's ConnectionState, mapping
 * four states by name and throwing InvalidEnumArgumentException for any other value.
 */
using System.ComponentModel;
using Suite.Common.Vpn;

namespace Suite.Client.Vpn.Connection
{
    internal static class ConnectionStateExtensions
    {
        public static ConnectionState ToConnectionState(this Suite.Common.Vpn.ConnectionState state)
        {
            switch (state)
            {
                case Suite.Common.Vpn.ConnectionState.Disconnected:
                    return ConnectionState.Disconnected;
                case Suite.Common.Vpn.ConnectionState.Connected:
                    return ConnectionState.Connected;
                case Suite.Common.Vpn.ConnectionState.Connecting:
                    return ConnectionState.Connecting;
                case Suite.Common.Vpn.ConnectionState.Disconnecting:
                    return ConnectionState.Disconnecting;
                default:
                    // Enum ToString gives the member name, or the bare number when the value
                    // matches no member, so the message still identifies the unexpected input.
                    throw new InvalidEnumArgumentException("Unknown connection state: " + state.ToString());
            }
        }
    }
}

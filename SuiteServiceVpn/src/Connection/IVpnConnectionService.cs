/*
 * Describes a VPN connection service that reports its current state and raises an event carrying
 * each new state. It connects to a location or disconnects asynchronously, each time with a
 * reason.
 */
using System;
using System.Threading.Tasks;
using Foundation.Common;
using Suite.Common.Vpn;

namespace Suite.Service.Vpn.Connection
{
    internal interface IVpnConnectionService
    {
        event EventHandler<ValueEventArgs<ConnectionState>> ConnectionStateChanged;

        ConnectionState ConnectionState { get; }

        Task ConnectAsync(string location, Reason reason);

        Task DisconnectAsync(Reason reason);
    }
}

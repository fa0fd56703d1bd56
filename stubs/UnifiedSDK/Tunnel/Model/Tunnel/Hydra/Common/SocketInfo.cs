// Stand-in for the VPN SDK's socket info (UnifiedSDK.Tunnel.Model.Tunnel.Hydra.Common).
using System;
using System.Net;
using System.Net.Sockets;

namespace UnifiedSDK.Tunnel.Model.Tunnel.Hydra.Common
{
    /// <summary>
    /// A socket the tunnel opened or closed.
    /// </summary>
    public class SocketInfo
    {
        public SocketInfo(IPEndPoint localAddress, IPEndPoint remoteAddress, ProtocolType protocolType)
        {
            LocalAddress = localAddress;
            RemoteAddress = remoteAddress;
            ProtocolType = protocolType;
        }

        public IPEndPoint LocalAddress { get; }

        public IPEndPoint RemoteAddress { get; }

        public ProtocolType ProtocolType { get; }
    }

    public class ValueEventArgs<T> : EventArgs
    {
        public ValueEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}

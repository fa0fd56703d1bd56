using System;
using System.Net;

namespace Foundation.Vpn
{
    /// <summary>
    /// Receives the servers a connection attempt tried, then Complete once the attempt is over.
    /// </summary>
    public interface IVpnConnectionLogConsumer
    {
        void AddEntry(VpnConnectionLogEntry entry);

        void Complete();
    }

    /// <summary>
    /// One server a connection attempt tried, and how it went.
    /// </summary>
    public class VpnConnectionLogEntry
    {
        public VpnConnectionLogEntry(string host, IPAddress address, int port, int stateCode, int errorCode)
        {
            Host = host;
            Address = address;
            Port = port;
            StateCode = stateCode;
            ErrorCode = errorCode;
        }

        public string Host { get; }

        public IPAddress Address { get; }

        public int Port { get; }

        public int StateCode { get; }

        public int ErrorCode { get; }
    }

    /// <summary>
    /// A log entry with the time the try took and the route and server name it used.
    /// </summary>
    public sealed class VpnConnectionLogEntryEx : VpnConnectionLogEntry
    {
        public VpnConnectionLogEntryEx(string host, IPAddress address, int port, int stateCode, int errorCode, long duration, string route, string sni)
            : base(host, address, port, stateCode, errorCode)
        {
            Duration = duration;
            Route = route;
            Sni = sni;
        }

        /// <summary>
        /// Milliseconds the try took.
        /// </summary>
        public long Duration { get; }

        public string Route { get; }

        public string Sni { get; }
    }
}

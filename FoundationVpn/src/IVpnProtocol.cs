using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common;

namespace Foundation.Vpn
{
    /// <summary>
    /// A way of connecting: prepares an attempt, then connects it.
    /// </summary>
    public interface IVpnProtocol
    {
        string Name { get; }

        Task<bool> IsAvailable();

        Task<IVpnConnectionAttemptInfo> CreateConnectionAttemptAsync(Guid attemptID, VpnOptions options, Reason reason);

        Task<IVpnConnection> ConnectAsync(IVpnConnectionAttemptInfo connectionAttemptInfo, IVpnConnectionLogConsumer connectionLogConsumer, IVpnOperationDurationTracker durationMeter, CancellationToken cancellationToken);
    }

    public interface IVpnProtocolVersionProvider
    {
        string GetProtocolVersion();
    }

    /// <summary>
    /// Marks the start of each step of a connection, so the time each took can be told.
    /// </summary>
    public interface IVpnOperationDurationTracker
    {
        void TrackOperationStart(string operationName);
    }

    /// <summary>
    /// Names of the protocols.
    /// </summary>
    public static class VpnProtocol
    {
        public const string Hydra = "hydra";

        public const string WireGuard = "wireguard";
    }
}

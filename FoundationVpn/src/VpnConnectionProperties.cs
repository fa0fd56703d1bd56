using System;
using Foundation.Common;

namespace Foundation.Vpn
{
    /// <summary>
    /// Facts about one connection attempt, fixed when the attempt is created.
    /// </summary>
    public sealed class VpnConnectionProperties
    {
        public VpnConnectionProperties(Guid connectionAttemptId)
        {
            ConnectionAttemptId = connectionAttemptId;
        }

        public Guid ConnectionAttemptId { get; }

        public Reason Reason { get; set; }

        public VpnBackendMode BackendMode { get; set; }

        public VpnRoutesSource RoutesSource { get; set; }

        /// <summary>
        /// The partner carrier the nodes came from; null when none.
        /// </summary>
        public string CarrierId { get; set; }
    }
}

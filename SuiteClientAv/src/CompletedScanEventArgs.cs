using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common;
using Suite.Common.Av;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av
{
    /// <summary>
    /// A finished scan together with the threats the service reported for it.
    /// </summary>
    public sealed class CompletedScanEventArgs : ScanEventArgs
    {
        public CompletedScanEventArgs(ScanType scanType, Reason reason, [NotNull] IReadOnlyCollection<Threat> threats)
            : base(scanType, reason)
        {
            Threats = Check.NotNull(threats, nameof(threats));
        }

        public IReadOnlyCollection<Threat> Threats { get; }
    }
}

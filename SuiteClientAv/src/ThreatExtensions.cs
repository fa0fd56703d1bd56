using Foundation.Annotations;
using Suite.Common.Av;

namespace Suite.Client.Av
{
    public static class ThreatExtensions
    {
        /// <summary>
        /// True when the service moved the threat's file to quarantine, the one outcome the
        /// client can undo from its recover-files screen.
        /// </summary>
        public static bool IsQuarantined([NotNull] this Threat threat)
        {
            Check.NotNull(threat, nameof(threat));
            return threat.Resolution == ThreatResolution.Quarantined;
        }
    }
}

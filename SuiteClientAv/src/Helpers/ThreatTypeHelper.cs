using System.Collections.Generic;
using Foundation.Annotations;

namespace Suite.Client.Av.Helpers
{
    /// <summary>
    /// Helper class for working with concrete ThreatTypes values.
    /// </summary>
    public static class ThreatTypeHelper
    {
        /// <summary>
        /// Comparison ignores case, so a category name matches whatever casing the service sends.
        /// </summary>
        private static readonly HashSet<string> VirusThreatTypes = new HashSet<string>(new[]
            {
                ThreatTypes.AdWare,
                ThreatTypes.Backdoor,
                ThreatTypes.RemoteAdmin,
                ThreatTypes.Rootkit,
                ThreatTypes.Spyware,
                ThreatTypes.Trojan
            },
            System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Duplicate entries are harmless because the set keeps each value once, so the set holds
        /// four distinct names.
        /// </summary>
        private static readonly HashSet<string> SevereThreatTypes = new HashSet<string>(new[]
            {
                ThreatTypes.WmPossibleSevere,
                ThreatTypes.WmSevere,
                ThreatTypes.Ransomware,
                ThreatTypes.WmPossibleSevere,
                ThreatTypes.WmHeurSevere,
                ThreatTypes.WmSevere
            },
            System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets a value indicating whether the <paramref name="threatType"/> is one of virus-like threat types.
        /// </summary>
        /// <param name="threatType">Threat category to return the value for.</param>
        /// <returns><c>true</c> if this threat type is a virus-like type</returns>
        public static bool IsVirus([NotNull] string threatType)
        {
             // A null category throws here instead of returning false; an unknown or empty name
             // simply returns false.
             Check.NotNull(threatType, nameof(threatType));
             return VirusThreatTypes.Contains(threatType);
        }

        /// <summary>
        /// Gets a value indicating whether the <paramref name="threatType"/> is one of severe threat types.
        /// </summary>
        /// <param name="threatType">Threat category to return the value for.</param>
        /// <returns><c>true</c> if this threat type is a severe type</returns>
        public static bool IsSevere([NotNull] string threatType)
        {
            // A type may be both virus-like and severe, since the two sets are checked
            // independently.
            Check.NotNull(threatType, nameof(threatType));
            return SevereThreatTypes.Contains(threatType);
        }
    }
}

using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common;

namespace Foundation.ServiceDiscovery
{
    /// <summary>
    ///     • A request for one section with one set of parameters, and why it is asked for.
    /// </summary>
    public sealed record SectionParametersQuery
    {
        /// <summary>
        ///     • Compares queries by section key and parameters, whatever their reason.
        /// </summary>
        public static readonly IEqualityComparer<SectionParametersQuery> AnyReasonComparer = new AnyReasonEqualityComparer();

        public SectionParametersQuery([NotNull] SectionKey sectionKey, [NotNull] ServiceDiscoveryParameters parameters)
        {
            Check.NotNull(sectionKey, nameof(sectionKey));
            Check.NotNull(parameters, nameof(parameters));

            SectionKey = sectionKey;
            Parameters = parameters;
        }

        public SectionKey SectionKey { get; init; }

        public ServiceDiscoveryParameters Parameters { get; init; }

        /// <summary>
        /// The record's own equality includes Reason. Use AnyReasonComparer to treat queries that
        /// differ only in reason as the same.
        /// </summary>
        public Reason Reason { get; init; } = Reason.Empty;

        public override string ToString() => $"{SectionKey} ({Reason.Name})";

        private sealed class AnyReasonEqualityComparer : IEqualityComparer<SectionParametersQuery>
        {
            public bool Equals(SectionParametersQuery? x, SectionParametersQuery? y)
            {
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                // Parameters are compared with ==, so the result follows whatever equality
                // ServiceDiscoveryParameters defines.
                return x is not null && y is not null && x.SectionKey == y.SectionKey && x.Parameters == y.Parameters;
            }

            /// <summary>
            /// Reason is left out of the hash as it is from Equals, so two queries that differ only
            /// in reason never land in different buckets.
            /// </summary>
            public int GetHashCode(SectionParametersQuery obj) => obj.SectionKey.GetHashCode() * 397 ^ obj.Parameters.GetHashCode();
        }
    }
}

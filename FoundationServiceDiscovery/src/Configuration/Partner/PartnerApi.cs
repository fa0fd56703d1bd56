using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Foundation.Annotations;

namespace Foundation.ServiceDiscovery.Configuration.Partner
{
    /// <summary>
    ///     • The domains of the partner API, as the "partner_api" section gives them. Two values are
    ///       equal when they list the same domains in the same order.
    /// </summary>
    [DataContract]
    public sealed record PartnerApi
    {
        /// <summary>
        ///     • Used when neither the service, a quirk nor the embedded configuration has the section.
        /// </summary>
        public static readonly PartnerApi Default = new PartnerApi(new[] { new Uri("https://partner-api.example") });

        public PartnerApi([NotNull] ICollection<Uri> domains)
        {
            Domains = Check.NotNull(domains, nameof(domains));
        }

        [DataMember(Name = "domains", IsRequired = true)]
        public ICollection<Uri> Domains { get; init; }

        public bool Equals(PartnerApi? other) => other is not null && Domains.SequenceEqual(other.Domains);

        public override int GetHashCode() => Domains.Aggregate(17, (hash, domain) => hash * 31 + domain.GetHashCode());
    }

    /// <summary>
    ///     • Discovers the <see cref="PartnerApi"/> section.
    /// </summary>
    internal sealed class PartnerApiDiscoverer : ServiceConfigurationDiscoverer<PartnerApi>
    {
        public PartnerApiDiscoverer(IConfigurationDiscoverer configurationDiscoverer)
            : base(configurationDiscoverer)
        {
        }

        public override PartnerApi DefaultConfiguration => PartnerApi.Default;

        protected override SectionKey SectionKey => SectionKeys.PartnerApi;
    }
}

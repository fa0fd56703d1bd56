/*
 * Holds the address, connection flag, provider and location fields read from a data-contract
 * response, and turns the address text into an IPAddress on each read.
 */
using System.Diagnostics;
using System.Net;
using System.Runtime.Serialization;

namespace Foundation.Networking.Web
{
    [DataContract]
    [DebuggerDisplay("{AddressInternal}")]
    internal sealed record IPInformation : IIPInformation
    {
        [DataMember(Name = "ip", IsRequired = true)]
        public string AddressInternal { get; init; }

        [DataMember(Name = "is_hotspotshield_connected")]
        public bool? IsConnected { get; init; }

        /// <summary>
        /// A null address text yields IPAddress.Any; any other text is parsed on every access, so
        /// malformed text throws here and not during deserialization.
        /// </summary>
        public IPAddress Address => AddressInternal == null ? IPAddress.Any : IPAddress.Parse(AddressInternal);

        [DataMember(Name = "isp", IsRequired = false)]
        public string InternetServiceProvider { get; init; }

        [DataMember(Name = "country_code", IsRequired = false)]
        public string CountryCode { get; init; }

        [DataMember(Name = "country_name", IsRequired = false)]
        public string CountryName { get; init; }

        [DataMember(Name = "city", IsRequired = false)]
        public string City { get; init; }
    }
}

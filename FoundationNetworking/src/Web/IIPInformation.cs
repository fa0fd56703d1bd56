using System.Net;

namespace Foundation.Networking.Web
{
    /// <summary>
    /// The public address this machine is seen under, and where it is located.
    /// </summary>
    public interface IIPInformation
    {
        IPAddress Address { get; }

        /// <summary>
        /// Whether the lookup service sees the address as coming through the VPN; null when it did
        /// not say.
        /// </summary>
        bool? IsConnected { get; }

        string InternetServiceProvider { get; }

        string CountryCode { get; }

        string CountryName { get; }

        string City { get; }
    }
}

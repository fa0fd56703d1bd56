/*
 * Static product identity, extended with per-instance naming, branding, version, release, package
 * id and build flags.
 */
using System;
using Foundation.Common.Data;

namespace Foundation.Sdk
{
    public interface IStaticProductInfo
    {
        string PrimaryCanonicalName { get; }
        /// <summary>
        /// The carrier the product is known by at the partner VPN backend.
        /// </summary>
        string PartnerApiCarrierID { get; }
    }

    public interface IProductInstance : IStaticProductInfo
    {
        string FullImageName { get; }
        string DisplayName { get; }
        string ProductName { get; }
        string AlternativeCanonicalName { get; }
        string Brand { get; }
        string AlternativeBrand { get; }
        /// <summary>
        /// This Version is System.Version, brought in by the using at the top.
        /// </summary>
        Version Version { get; }
        int Release { get; }
        string PackageId { get; }
        /// <summary>
        /// Channel, ServiceDiscoveryChannel and DeviceHash are handed out as value providers rather
        /// than plain strings, so callers read their values through the provider.
        /// </summary>
        IValueProvider<string> Channel { get; }
        IValueProvider<string> ServiceDiscoveryChannel { get; }
        IValueProvider<string> DeviceHash { get; }
        bool IsTestBuild { get; }
    }
}

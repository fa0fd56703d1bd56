/*
 * Base contract for the domain lists shared by the root config and each environment entry, so
 * callers get the same shape whichever one the resolver returns.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Suite.Common.ServiceDiscovery.AuraPlatform;

[DataContract]
public abstract record AuraPlatformInfo
{
    /// <summary>
    /// Each list is marked required for deserialization, while in-code construction defaults to an
    /// empty array, which is fixed-size, so callers cannot add to it.
    /// </summary>
    [DataMember( Name = "ap_domains", IsRequired = true )]
    public ICollection<Uri> Domains { get; init; } = Array.Empty<Uri>();

    [DataMember( Name = "suite_services_domains", IsRequired = true )]
    public ICollection<Uri> SuiteServicesDomains { get; init; } = Array.Empty<Uri>();

    [DataMember( Name = "dravofen_domains", IsRequired = true )]
    public ICollection<Uri> IdentityGuardDomains { get; init; } = Array.Empty<Uri>();

    [DataMember( Name = "device_management_domains", IsRequired = true )]
    public ICollection<Uri> DeviceManagementDomains { get; init; } = Array.Empty<Uri>();

    [DataMember( Name = "antivirus_domains", IsRequired = true )]
    public ICollection<Uri> AntivirusDomains { get; init; } = Array.Empty<Uri>();
}

/*
 * Declares the root Aura platform settings, which hold the default domain lists inherited from the
 * base record plus per-environment overrides.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Suite.Common.ServiceDiscovery.AuraPlatform;

[DataContract]
public sealed record AuraPlatformConfig : AuraPlatformInfo
{
    [DataMember( Name = "environments" )]
    internal ICollection<AuraPlatformEnvironment> Environments { get; init; } = Array.Empty<AuraPlatformEnvironment>();

    /// <summary>
    /// Shared instance whose collections are all empty; the discoverer falls back to it.
    /// </summary>
    public static readonly AuraPlatformConfig Default;

    static AuraPlatformConfig() {
        Default = new AuraPlatformConfig();
    }
}

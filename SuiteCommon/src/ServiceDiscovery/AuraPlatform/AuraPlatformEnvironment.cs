/*
 * One named environment entry carrying its own full set of domain lists.
 */
using System.Runtime.Serialization;

namespace Suite.Common.ServiceDiscovery.AuraPlatform;

[DataContract]
public sealed record AuraPlatformEnvironment : AuraPlatformInfo
{
    /// <summary>
    /// Matched case-insensitively against the current suite environment's name by the resolver.
    /// </summary>
    [DataMember( Name = "env_name", IsRequired = true )]
    internal string EnvironmentName { get; init; } = string.Empty;
}

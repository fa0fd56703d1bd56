/*
 * Describes the routes JSON as a data contract. An optional "default" route holds sections, each
 * section holds servers, and each server has a name and string IPs. Newtonsoft honors these
 * DataMember names when the loader calls ToObject.
 */
using System.Runtime.Serialization;

namespace Foundation.Backend.UnifiedSdk.NodeDiscovery;

[DataContract]
internal sealed record HydraRoutesDefaultSection
{
    /// <summary>
    /// Every member is optional, so absent keys stay null despite the null! initializers.
    /// </summary>
    [DataMember(Name = "default", IsRequired = false)]
    public Route? Default { get; init; }

    [DataContract]
    public sealed record Route
    {
        [DataMember(Name = "sections", IsRequired = false)]
        public RouteSection[] Sections { get; init; } = null!;
    }

    [DataContract]
    public sealed record RouteSection
    {
        [DataMember(Name = "servers", IsRequired = false)]
        public Server[] Servers { get; init; } = null!;
    }
        
    [DataContract]
    public sealed record Server
    {
        [DataMember(Name = "name", IsRequired = false)]
        public string Name { get; init; } = null!;
            
        /// <summary>
        /// Addresses stay as text here; the loader parses them.
        /// </summary>
        [DataMember(Name = "ips", IsRequired = false)]
        public string[] IPs { get; init; } = null!;
    }
}

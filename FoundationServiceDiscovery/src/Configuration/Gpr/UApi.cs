using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Foundation.ServiceDiscovery.Configuration.Gpr
{
    /// <summary>
    ///     • The endpoints of the unified account API: the direct ones, and the ones that bypass
    ///       blocking.
    /// </summary>
    [DataContract]
    public sealed record UApi
    {
        /// <summary>
        ///     • The built-in endpoints, used before anything is discovered; the platform backend
        ///       setting replaces them with its one address.
        /// </summary>
        public static readonly UApi Default = new UApi
        {
            Endpoints = PlatformBackendSetting.TryGetUrl(out var backendUrl) ? new UApiEndpoints { Direct = new[] { backendUrl } } : new UApiEndpoints
            {
                Direct = new[] { new Uri("https://uapi.example") },
                Bypass = new[] { new Uri("https://uapi-bypass.example") },
            },
        };

        [DataMember(Name = "endpoints", IsRequired = true)]
        public UApiEndpoints Endpoints { get; init; } = new UApiEndpoints();
    }

    [DataContract]
    public sealed record UApiEndpoints
    {
        [DataMember(Name = "direct")]
        public ICollection<Uri> Direct { get; init; } = Array.Empty<Uri>();

        [DataMember(Name = "bypass")]
        public ICollection<Uri> Bypass { get; init; } = Array.Empty<Uri>();
    }
}

using Foundation.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation.ServiceDiscovery
{
    /// <summary>
    ///     • Represents service discovery parameters.
    /// </summary>
    public sealed class ServiceDiscoveryParameters : IEquatable<ServiceDiscoveryParameters>
    {
        /// <summary>
        /// Shared instance with no extra parameters on V1; compares equal to any other V1 instance
        /// with an empty collection.
        /// </summary>
        public static readonly ServiceDiscoveryParameters Empty = new ServiceDiscoveryParameters(ServiceDiscoveryApiVersion.V1, Array.Empty<KeyValuePair<string, string>>());

        /// <summary>
        ///     • Constructs service discovery parameters out of the specified values.
        /// </summary>
        /// <param name="apiVersion">The used api version.</param>
        /// <param name="parameters">The parameters.</param>
        /// <exception cref="ArgumentNullException"><paramref name="parameters"/> is <see langword="null"/>.</exception>
        public ServiceDiscoveryParameters(ServiceDiscoveryApiVersion apiVersion, IReadOnlyCollection<KeyValuePair<string, string>> parameters)
        {
            Annotations.Check.NotNull(parameters, nameof(parameters));
            ApiVersion = apiVersion;
            Parameters = parameters;
        }

        /// <summary>
        ///     • The key-value pairs that were additionally specified for sending up to the api.
        /// </summary>
        public IReadOnlyCollection<KeyValuePair<string, string>> Parameters { get; }

        /// <summary>
        ///     • Returns the used api version.
        /// </summary>
        public ServiceDiscoveryApiVersion ApiVersion { get; }

        /// <summary>
        ///     • Determines whether the specified possible parameters is equal to the other.
        /// </summary>
        public static bool operator ==(ServiceDiscoveryParameters left, ServiceDiscoveryParameters right)
        {
            return object.Equals(left, right);
        }

        /// <summary>
        ///     • Determines whether the specified possible parameters is not equal to the other.
        /// </summary>
        public static bool operator !=(ServiceDiscoveryParameters left, ServiceDiscoveryParameters right)
        {
            return !object.Equals(left, right);
        }

        /// <summary>
        ///     • Determines whether the specified parameters is equal to this instance.
        /// </summary>
        public bool Equals(ServiceDiscoveryParameters other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // SequenceEqual is order-sensitive, so the same pairs in a different order are treated
            // as different parameters.
            return this.ApiVersion == other.ApiVersion && this.Parameters.SequenceEqual(other.Parameters);
        }

        /// <inheritdoc/>
        public override bool Equals(object? obj)
        {
            if (!ReferenceEquals(this, obj))
            {
                // Only exact ServiceDiscoveryParameters instances can match; null and other types
                // fall through to false.
                return obj is ServiceDiscoveryParameters other && this.Equals(other);
            }

            return true;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Multiplying by 397 before the XOR spreads the version bits so version and contents
            // do not cancel. Contents hashing must stay consistent with the ordered SequenceEqual
            // used by Equals.
            return this.ApiVersion.GetHashCode() * 397 ^ this.Parameters.GetContentsHashCode();
        }
    }
}

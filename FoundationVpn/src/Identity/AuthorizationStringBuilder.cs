using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using Foundation.Annotations;
using Foundation.Sdk;

namespace Foundation.Vpn.Identity
{
    /// <summary>
    /// Builds the string a tunnel presents to its server to say who connects.
    /// </summary>
    public interface IAuthorizationStringBuilder : IDisposable
    {
        void Protocol(Protocol protocol);

        void ServerEndPoint(IPEndPoint endPoint);

        void ServerDomain(string domain);

        string Build();
    }

    public interface IAuthorizationStringBuilderFactory
    {
        IAuthorizationStringBuilder Create(VpnOptions options, VpnConnectionProperties properties);
    }

    public sealed class AuthorizationStringBuilderFactory : IAuthorizationStringBuilderFactory
    {
        private readonly IProductInstance productInstance;

        public AuthorizationStringBuilderFactory([NotNull] IProductInstance productInstance)
        {
            this.productInstance = Check.NotNull(productInstance, nameof(productInstance));
        }

        public IAuthorizationStringBuilder Create([NotNull] VpnOptions options, [NotNull] VpnConnectionProperties properties)
        {
            Check.NotNull(options, nameof(options));
            Check.NotNull(properties, nameof(properties));

            // The device hash is read once here; the builder keeps that string for its lifetime.
            return new AuthorizationStringBuilder(productInstance.DeviceHash.Value, options, properties);
        }

        /// <summary>
        /// Writes device, attempt, location, protocol and server as key=value pairs joined by ';',
        /// then base64 of the UTF-8 text.
        /// </summary>
        private sealed class AuthorizationStringBuilder : IAuthorizationStringBuilder
        {
            /// <summary>
            /// Sorted by ordinal key, so Build writes fields in the same order whatever order they
            /// were set: attempt, device, domain, location, mode, protocol, server.
            /// </summary>
            private readonly SortedDictionary<string, string> fields = new SortedDictionary<string, string>(StringComparer.Ordinal);
            private bool disposed;

            public AuthorizationStringBuilder(string deviceHash, VpnOptions options, VpnConnectionProperties properties)
            {
                // A missing device hash is written with an empty value rather than left out.
                fields["device"] = deviceHash ?? string.Empty;
                // "N" writes the Guid as 32 hex digits without dashes.
                fields["attempt"] = properties.ConnectionAttemptId.ToString("N");
                fields["location"] = options.VirtualLocation.Code;
                fields["mode"] = properties.BackendMode.ToString();
            }

            /// <summary>
            /// Enum name, not number; setting a key again overwrites its value.
            /// </summary>
            public void Protocol(Protocol protocol) => Set("protocol", protocol.ToString());

            /// <summary>
            /// A null end point throws; the value is written as address:port.
            /// </summary>
            public void ServerEndPoint([NotNull] IPEndPoint endPoint) => Set("server", Check.NotNull(endPoint, nameof(endPoint)).ToString());

            /// <summary>
            /// Null is written as an empty value, so the key is still present.
            /// </summary>
            public void ServerDomain(string domain) => Set("domain", domain ?? string.Empty);

            public string Build()
            {
                ThrowIfDisposed();

                var text = new StringBuilder();
                foreach (var field in fields)
                {
                    // Separator only between pairs, e.g. fields a=1 and b=2 give "a=1;b=2" before
                    // encoding.
                    if (text.Length > 0)
                    {
                        text.Append(';');
                    }

                    text.Append(field.Key).Append('=').Append(field.Value);
                }

                // Base64 of UTF-8 bytes, so non-ASCII values survive and the result holds only
                // base64 characters.
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(text.ToString()));
            }

            /// <summary>
            /// Can be called more than once; afterwards Set and Build throw
            /// ObjectDisposedException.
            /// </summary>
            public void Dispose()
            {
                disposed = true;
                // Drops the values, so the builder no longer holds the device hash after disposal.
                fields.Clear();
            }

            private void Set(string key, string value)
            {
                ThrowIfDisposed();
                fields[key] = value;
            }

            private void ThrowIfDisposed()
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(nameof(AuthorizationStringBuilder));
                }
            }
        }
    }
}

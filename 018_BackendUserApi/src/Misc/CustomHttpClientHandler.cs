/*
 * Sends HTTP requests to an address chosen by an optional resolver delegate while keeping the
 * original host name for the Host header and for certificate checks. With a resolver, SendAsync
 * replaces the URI host with the resolved IP, so TLS reports a name mismatch. The validation
 * callback accepts that one error only when the certificate's names match the Host header. Without
 * a resolver, any policy error is rejected.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Backend.UserApi.Misc
{
    internal sealed class CustomHttpClientHandler : HttpClientHandler, IDisposable
    {
        private readonly Func<string, IPAddress> _dnsResolver;

        public CustomHttpClientHandler(Func<string, IPAddress> dnsResolver)
        {
            _dnsResolver = dnsResolver;

            // Client certificates are not picked automatically; only those added to
            // ClientCertificates are sent.
            ClientCertificateOptions = ClientCertificateOption.Manual;
            // The mismatch test uses equality, so a name mismatch combined with chain errors is
            // still rejected.
            ServerCertificateCustomValidationCallback = (request, certificate, chain, sslPolicyErrors) =>
                sslPolicyErrors == SslPolicyErrors.None
                || (_dnsResolver != null && sslPolicyErrors == SslPolicyErrors.RemoteCertificateNameMismatch
                    && MatchesHost(certificate, request.Headers.Host));
        }

        private static bool MatchesHost(X509Certificate2 certificate, string host)
        {
            if (certificate == null || string.IsNullOrEmpty(host))
                return false;
            var hasSan = false;
            foreach (var extension in certificate.Extensions)
            {
                if (extension.Oid == null || extension.Oid.Value != "2.5.29.17")
                    continue;
                hasSan = true;
                foreach (var entry in extension.Format(false).Split(','))
                {
                    var item = entry.Trim();
                    // Either prefix is accepted, and start is the prefix length, or -1 for non-DNS
                    // entries.
                    var start = item.StartsWith("DNS Name=", StringComparison.OrdinalIgnoreCase) ? "DNS Name=".Length
                        : item.StartsWith("DNS:", StringComparison.OrdinalIgnoreCase) ? "DNS:".Length : -1;
                    if (start >= 0 && NameMatches(item.Substring(start).Trim(), host))
                        return true;
                }
            }
            // The subject's DNS name is used only when the certificate has no subject alternative
            // name extension at all.
            return !hasSan && NameMatches(certificate.GetNameInfo(X509NameType.DnsName, false), host);
        }

        private static bool NameMatches(string name, string host)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            if (name.StartsWith("*.", StringComparison.Ordinal))
            {
                // For example, "*.example.com" matches "api.example.com" because both sides
                // compare as "example.com", but it does not match "a.b.example.com", since the
                // wildcard covers one label.
                var dot = host.IndexOf('.');
                return dot > 0 && string.Equals(host.Substring(dot + 1), name.Substring(2), StringComparison.OrdinalIgnoreCase);
            }
            return string.Equals(name, host, StringComparison.OrdinalIgnoreCase);
        }

        public new void Dispose()
        {
            base.Dispose();
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (_dnsResolver != null)
            {
                var originalHost = request.RequestUri.Host;
                var ipAddress = _dnsResolver(originalHost);
                request.RequestUri = new UriBuilder(request.RequestUri) { Host = ipAddress.ToString() }.Uri;
                // The validation callback reads this Host header when matching the certificate.
                request.Headers.TryAddWithoutValidation("Host", originalHost);
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}

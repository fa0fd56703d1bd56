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

            ClientCertificateOptions = ClientCertificateOption.Manual;
            ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)((sender, certificate, chain, sslPolicyErrors) =>
                sslPolicyErrors == SslPolicyErrors.None
                || (_dnsResolver != null && sslPolicyErrors == SslPolicyErrors.RemoteCertificateNameMismatch));
        }

        public new void Dispose()
        {
            base.Dispose();
            ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)null;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (_dnsResolver != null)
            {
                var originalHost = request.RequestUri.Host;
                var ipAddress = _dnsResolver(originalHost);
                request.RequestUri = new UriBuilder(request.RequestUri) { Host = ipAddress.ToString() }.Uri;
                request.Headers.TryAddWithoutValidation("Host", originalHost);
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}

using Foundation.Annotations;
using Foundation.Common.Security;
using Foundation.Common.Web;
using Foundation.Composition;
using Foundation.Installer.Common.Logging;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Foundation.Installer.Common
{
    public sealed class HttpClientComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<HttpMessageHandlerProvider>();
            registrar.RegisterSingleton<ServerCertificateCustomValidator>();

            registrar.RegisterSingleton(static registry => new HttpClientBuilder(registry.GetInstance<HttpMessageHandlerProvider>().HttpMessageHandler).Build());
        }

        private sealed class ServerCertificateCustomValidator
        {
            private readonly ICondition _condition;
            private readonly ILogger _logger;
            private readonly Func<X509Certificate, X509Chain, SslPolicyErrors, bool> _validator;

            public ServerCertificateCustomValidator(ILogger logger, IQuirksCondition condition)
            {
                _condition = Check.NotNull(condition, nameof(condition));
                _logger = Check.NotNull(logger, nameof(logger)).WithCondition(condition).WithContext<ServerCertificateCustomValidator>();
                _validator = CertificateValidator.CreateDefaultPredicate(typeof(ServerCertificateCustomValidator));
            }

            public void UpdateValidator(HttpClientHandler messageHandler) =>
                messageHandler.ServerCertificateCustomValidationCallback = ValidateServerCertificate;

            private bool ValidateServerCertificate(HttpRequestMessage sender, X509Certificate2 certificate,
                X509Chain chain, SslPolicyErrors policyErrors)
            {
                var validationResult = _validator(certificate, chain, policyErrors);
                if (_condition.Condition)
                {
                    _logger.Log("{0}: result:{1}, policyErrors:{2}", nameof(ValidateServerCertificate), validationResult, policyErrors);
                    _logger.Log("{0}: RequestUri:{1}, Content:{2}", nameof(ValidateServerCertificate), sender.RequestUri, sender.Content?.ReadAsStringAsync().GetAwaiter().GetResult());
                }
                return validationResult;
            }
        }

        private sealed class HttpMessageHandlerProvider
        {
            private readonly HttpClientHandler _httpClientHandler;

            public HttpMessageHandlerProvider(ServerCertificateCustomValidator serverCertificateCustomValidator)
            {
                _httpClientHandler = new HttpClientHandler
                {
                    AllowAutoRedirect = false,
                    ClientCertificateOptions = ClientCertificateOption.Manual,
                    PreAuthenticate = false,
                    UseCookies = false,
                    UseProxy = false,
                };

#if DEBUG
                DebugProxy(_httpClientHandler);
#endif

                serverCertificateCustomValidator.UpdateValidator(_httpClientHandler);
            }

            public HttpMessageHandler HttpMessageHandler => _httpClientHandler;

            [Conditional("DEBUG")]
            private static void DebugProxy(HttpClientHandler handler)
            {
                handler.UseProxy = true;
                handler.Proxy = new WebProxy("127.0.0.1", 80);
            }
        }
    }
}

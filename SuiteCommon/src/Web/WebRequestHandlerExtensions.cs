/*
 * Installs a server certificate callback on the handler that accepts a certificate only when there
 * are no SSL policy errors. Any errors are logged under a logger named after the owner type's full
 * name.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using NLog;

namespace Suite.Common.Web
{
    internal static class WebRequestHandlerExtensions
    {
        public static void EnableServerCertificateValidation(this WebRequestHandler requestHandler, Type owner)
        {
            // Assigning the property replaces any callback set earlier on this handler.
            requestHandler.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
            {
                var validation = sslPolicyErrors == SslPolicyErrors.None;

                if (sslPolicyErrors != SslPolicyErrors.None)
                    LogManager.GetLogger(owner.FullName)
                        .Error(CultureInfo.InvariantCulture, "SSL的安全策略存在问题： {0}", sslPolicyErrors);

                return validation;
            };
        }
    }
}

using System;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Foundation.Common.Security;
using NLog;

namespace Foundation.Common.Web
{
    /// <summary>
    /// Server certificate checks of the HTTP clients.
    /// </summary>
    public static class CertificateValidator
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Accepts a certificate the system trusts, and one whose only fault is a chain ending at
        /// a root the product ships (<see cref="EncryptionResource.AllCertificates"/>). Rejections
        /// are logged under the consumer's name.
        /// </summary>
        public static Func<X509Certificate, X509Chain, SslPolicyErrors, bool> CreateDefaultPredicate(Type consumerType)
        {
            var consumer = consumerType?.Name ?? string.Empty;
            return (certificate, chain, errors) =>
            {
                if (errors == SslPolicyErrors.None)
                {
                    return true;
                }

                if (errors == SslPolicyErrors.RemoteCertificateChainErrors && IsShippedRoot(chain))
                {
                    return true;
                }

                Logger.Warn("{0}: server certificate '{1}' rejected: {2}", consumer, certificate?.Subject, errors);
                return false;
            };
        }

        private static bool IsShippedRoot(X509Chain? chain)
        {
            if (chain == null || chain.ChainElements.Count == 0)
            {
                return false;
            }

            if (chain.ChainStatus.Any(status => status.Status != X509ChainStatusFlags.UntrustedRoot && status.Status != X509ChainStatusFlags.NoError))
            {
                return false;
            }

            var rootThumbprint = chain.ChainElements[chain.ChainElements.Count - 1].Certificate.Thumbprint;
            return EncryptionResource.AllCertificates.Any(x => string.Equals(x.Thumbprint, rootThumbprint, StringComparison.Ordinal));
        }
    }
}

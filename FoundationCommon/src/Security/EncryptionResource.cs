using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Foundation.Common.Security
{
    /// <summary>
    /// The root certificates the product ships to recognise its own servers behind an untrusted
    /// root. This build ships none, so only roots the system trusts are accepted.
    /// </summary>
    public static class EncryptionResource
    {
        public static IReadOnlyCollection<X509Certificate2> AllCertificates { get; } = new X509Certificate2[0];
    }
}

using System;
using Foundation.Common.Data;

namespace Foundation.UnifiedApi
{
    /// <summary>
    /// Who calls the account backend; sent with every request.
    /// </summary>
    public sealed class ClientMetadata
    {
        public ClientMetadata(Version productVersion, string deviceId, string language, IValueProvider<string> authorizationToken)
        {
            ProductVersion = productVersion;
            DeviceId = deviceId;
            Language = language;
            AuthorizationToken = authorizationToken;
        }

        public Version ProductVersion { get; }

        public string DeviceId { get; }

        public string Language { get; }

        /// <summary>The account's token, read anew for each request.</summary>
        public IValueProvider<string> AuthorizationToken { get; }
    }
}

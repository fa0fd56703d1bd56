// Stand-in for the VPN SDK's backend response types (UnifiedSDK.Core.Model).
using System;
using System.Net;
using UnifiedSDK.Core.Model.Enums;

namespace UnifiedSDK.Core.Model
{
    /// <summary>
    /// Base of the answers the SDK's backend provider gives.
    /// </summary>
    public abstract class BackendResponse
    {
        public ResponseResult Result { get; set; }

        public BackendMetadata Metadata { get; set; }
    }

    /// <summary>
    /// How a backend request went.
    /// </summary>
    public class BackendMetadata
    {
        public string RequestUri { get; set; }

        public TimeSpan? Duration { get; set; }

        public HttpStatusCode? StatusCode { get; set; }

        public string RequestId { get; set; }
    }

    /// <summary>
    /// The answer to a credentials request: the servers and the login for them.
    /// </summary>
    public class CredentialsResponse : BackendResponse
    {
        public Credentials Credentials { get; set; }
    }
}

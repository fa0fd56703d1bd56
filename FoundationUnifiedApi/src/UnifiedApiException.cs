using System;
using Foundation.Common.Web;

namespace Foundation.UnifiedApi
{
    /// <summary>
    /// The account backend answered a request with an error.
    /// </summary>
    [Serializable]
    public class UnifiedApiException : Exception
    {
        public UnifiedApiException(int errorCode, string resource, string message, ResponseMetadata responseMetadata = null, Exception innerException = null)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
            Resource = resource;
            ResponseMetadata = responseMetadata;
        }

        /// <summary>The backend's error code; see <see cref="UnifiedApi.ErrorCode"/>.</summary>
        public int ErrorCode { get; }

        /// <summary>The resource the failed request went to.</summary>
        public string Resource { get; }

        public ResponseMetadata ResponseMetadata { get; }
    }

    /// <summary>
    /// A request to the account backend failed before an answer could be read.
    /// </summary>
    [Serializable]
    public class ApiChannelException : Exception
    {
        public ApiChannelException(string message, ResponseMetadata responseMetadata, Exception innerException)
            : base(message, innerException)
        {
            ResponseMetadata = responseMetadata;
        }

        public ResponseMetadata ResponseMetadata { get; }
    }

    /// <summary>
    /// Error codes of the account backend.
    /// </summary>
    public enum ErrorCode
    {
        None = 0,
        CoreErrorCodeUnknown = 1,
        CoreErrorCodeInvalidParameters = 2,
        CoreErrorCodeUnauthorized = 3,
        CoreErrorCodeMissingJWTAuthorization = 4,
        CoreErrorCodeNotFound = 5
    }
}

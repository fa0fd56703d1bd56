using System;
using System.Net;
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Base class for responses.
    /// </summary>
    [DataContract]
    public abstract class BaseResponse
    {
        /// <summary>
        /// Gets or sets <see cref="HttpMetadata"/> class,which has details of the call.
        /// </summary>
        public HttpMetadata Metadata { get; internal set; }

        /// <summary>
        /// Gets or sets exception if occurred.
        /// </summary>
        public Exception Exception { get; internal set; }

        /// <summary>
        /// Gets a value indicating that service call (http request) was succeeded or not.
        /// </summary>
        public virtual bool RequestSucceeded
        {
            // Counts as a success only for a 200 status. A missing status, a socket error, or any
            // other 2xx code returns false.
            get
            {
                HttpMetadata httpMetadata = Metadata;
                // Metadata is null when no HTTP exchange was recorded; that is reported as a
                // failed request, not as an error.
                if (httpMetadata == null)
                {
                    return false;
                }

                return httpMetadata.StatusCode == HttpStatusCode.OK;
            }
        }

        protected BaseResponse()
        {
        }
    }
}

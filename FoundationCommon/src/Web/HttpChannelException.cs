using System;

namespace Foundation.Common.Web
{
    /// <summary>
    /// An <see cref="HttpChannel"/> request that failed: no response, a timeout (inner
    /// <see cref="TimeoutException"/>) or an unsuccessful status.
    /// </summary>
    public class HttpChannelException : Exception
    {
        public HttpChannelException(string message, ResponseMetadata? responseMetadata, Exception? innerException = null)
            : base(message, innerException)
        {
            ResponseMetadata = responseMetadata;
        }

        public ResponseMetadata? ResponseMetadata { get; }
    }
}

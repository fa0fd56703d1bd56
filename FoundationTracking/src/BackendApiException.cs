using System;
using System.Runtime.Serialization;

namespace Foundation.Tracking
{
    /// <summary>
    /// A tracking backend refused or failed to take event records; the records are dropped.
    /// </summary>
    [Serializable]
    public class BackendApiException : Exception
    {
        public BackendApiException()
        {
        }

        public BackendApiException(string message)
            : base(message)
        {
        }

        public BackendApiException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected BackendApiException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

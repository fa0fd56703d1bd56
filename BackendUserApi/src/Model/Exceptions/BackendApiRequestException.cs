using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Model.Exceptions
{
    /// <summary>
    ///     Exception that occurs when an API request fails.
    /// </summary>
    [Serializable]
    public sealed class BackendApiRequestException : Exception
    {
        /// <summary>
        ///     Initialize's a new instance.
        /// </summary>
        /// <param name="metadata"></param>
        /// <param name="innerException"></param>
        public BackendApiRequestException(HttpMetadata metadata, Exception innerException)
            : base(innerException.Message, innerException)
        {
            Metadata = metadata;
        }

        /// <summary>
        /// Reports where the wrapped error was thrown, not where it was wrapped.
        /// </summary>
        public override string StackTrace => InnerException.StackTrace;

        /// <summary>
        ///     The exception message.
        /// </summary>
        public override string Message => base.Message?.Replace(", see inner exception", string.Empty);

        /// <summary>
        ///     The metadata of the technical exception.
        /// </summary>
        public HttpMetadata Metadata { get; }

        internal ResponseResult ToResponseResult()
        {
            // A cancelled task is treated as a timeout, before any metadata is checked.
            if (InnerException is TaskCanceledException)
                return ResponseResult.RequestTimeout;

            // No HTTP status and no socket code means the failure happened before any reply or
            // socket result.
            if (Metadata?.StatusCode == null && Metadata?.SocketCode == null)
                return ResponseResult.TransportError;

            // A failing socket code without an HTTP status means the host could not be reached.
            if (Metadata?.StatusCode == null && Metadata?.SocketCode != SocketError.Success)
                return ResponseResult.ServerNotFound;

            // Any response with an HTTP status ends up here.
            return ResponseResult.Error;
        }
    }
}

using System;
using System.Net;
using Foundation.Common.Web;

namespace Foundation.Backend.Common
{
    /// <summary>
    /// A backend operation that was made: what, where, how long, with what answer.
    /// </summary>
    public sealed class ApiOperationInvokedEventArgs : EventArgs, IApiOperationMetadata
    {
        public string OperationName { get; set; }

        /// <summary>The caller's value passed along with the operation.</summary>
        public object Tag { get; set; }

        public ResponseMetadata Metadata { get; set; }

        /// <summary>The exception the operation ended with; null when it succeeded.</summary>
        public Exception Exception { get; set; }

        /// <summary>The address the request went to.</summary>
        public Uri Address { get; set; }

        /// <summary>The backend resource the operation used.</summary>
        public string Resource { get; set; }

        public TimeSpan? Duration { get; set; }

        public HttpStatusCode? StatusCode { get; set; }
    }

    /// <summary>
    /// What is known of a backend operation when it completed.
    /// </summary>
    public interface IApiOperationMetadata
    {
        string OperationName { get; }

        ResponseMetadata Metadata { get; }
    }

    /// <summary>
    /// Reports the backend operations that failed.
    /// </summary>
    public interface IApiInvocationFailureObservable
    {
        event EventHandler<ApiOperationInvokedEventArgs> InvocationFailed;
    }

    /// <summary>
    /// Names of the backend operations reported with ApiOperationInvokedEventArgs.
    /// </summary>
    public static class OperationNames
    {
        public const string Login = "login";

        public const string GetVpnNode = "get_vpn_node";
    }
}

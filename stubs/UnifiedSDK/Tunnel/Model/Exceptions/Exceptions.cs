// Stand-in for the VPN SDK's exceptions (UnifiedSDK.Tunnel.Model.Exceptions).
using System;
using Backend.UserApi.Responses;
using UnifiedSDK.Core.Model.Enums;

namespace UnifiedSDK.Tunnel.Model.Exceptions
{
    /// <summary>
    /// A backend request that did not succeed, with its result and, when there was one, the backend's answer.
    /// </summary>
    public class BackendRequestException : Exception
    {
        public BackendRequestException(ResponseResult result, string message)
            : base(message)
        {
            Result = result;
        }

        public BackendRequestException(ResponseResult result, string message, BaseBackendResponse baseBackendResponse, Exception innerException = null)
            : base(message, innerException)
        {
            Result = result;
            BaseBackendResponse = baseBackendResponse;
        }

        public ResponseResult Result { get; }

        public BaseBackendResponse BaseBackendResponse { get; }
    }

    /// <summary>
    /// A call made before what it needs was set up.
    /// </summary>
    public class NotInitializedException : InvalidOperationException
    {
        public NotInitializedException(string message)
            : base(message)
        {
        }
    }
}

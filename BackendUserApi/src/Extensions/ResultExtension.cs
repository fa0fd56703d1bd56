/*
 * Extension helpers that mark a response as failed and return the same instance, so calls can be
 * chained.
 */
using JetBrains.Annotations;
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Extensions
{
    [PublicAPI]
    internal static class ResultExtension
    {
        internal static T SetErrorState<T>(this T requestResult, string? errorMessage = null) where T : BaseBackendResponse
        {
            ((BaseBackendResponse) requestResult).SetError(errorMessage);   
            return requestResult;
        }
        
        internal static T SetNotRespondingErrorState<T>(this T requestResult, string? errorMessage = null) where T : BaseBackendResponse
        {
            var baseRequest = (BaseBackendResponse) requestResult;
            baseRequest.SetError(errorMessage);
            // NotResponding is set after SetError, so it overrides any result SetError may have
            // set.
            baseRequest.Result = ResponseResult.NotResponding;
            return requestResult;
        }
    }
}

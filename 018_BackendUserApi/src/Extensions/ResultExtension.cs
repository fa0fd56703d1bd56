using Backend.UserApi.Model.Enums;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Extensions
{
    internal static class ResultExtension
    {
        /// <summary>
        /// Records the error message and returns the same instance, so it can be used inside a
        /// fluent chain.
        /// </summary>
        internal static T SetErrorState<T>(this T requestResult, string errorMessage = null)
          where T : BaseBackendResponse
        {
            requestResult.SetError(errorMessage);

            return requestResult;
        }

        internal static T SetNotRespondingErrorState<T>(this T requestResult, string errorMessage = null)
            where T : BaseBackendResponse
        {
            // Also sets Result to NotResponding after recording the error; a null message is
            // passed to SetError as is.
            var br = (BaseBackendResponse)requestResult;
            br.SetError(errorMessage);
            br.Result = ResponseResult.NotResponding;

            return requestResult;
        }
    }
}

/*
 * Awaits an HTTP request task, times the wait and maps the reply through a ResponseMapper. Any
 * exception becomes a response object with its error fields set, instead of being thrown to the
 * caller.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Backend.UserApi.Mappers;
using JetBrains.Annotations;
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Model.Exceptions;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Extensions
{
    [PublicAPI]
    internal static class ResponseExtension
    {
        internal static Task<T> Execute<T>(this Task<HttpResponseMessage> method, ResponseMapper<T> responseMapper) where T : BaseBackendResponse, new()
        {
            return ExecuteRequest(method, responseMapper);
        }

        private static async Task<T> ExecuteRequest<T>(Task<HttpResponseMessage> method, ResponseMapper<T> responseMapper) where T : BaseBackendResponse, new()
        {
            try
            {
                // Only the wait for the HTTP task is timed, so mapping time is excluded, and a
                // task started earlier is timed only from this await.
                var sw = Stopwatch.StartNew();
                var httpResponse = await method.ConfigureAwait(false);
                sw.Stop();

                return await responseMapper.FromResponse(httpResponse, sw.Elapsed).ConfigureAwait(false);
            }
            catch (BackendAddressBlockedException ex)
            {
                // The specific exception types must stay above the general catch or C# rejects the
                // order, and a blocked backend address is reported as ServerUnavailable.
                var errorResult = new T();

                errorResult.SetError(ex.Message);
                errorResult.Exception = ex;
                errorResult.Result = ResponseResult.ServerUnavailable;
                
                return errorResult;
            }
            catch (ApiUnhandledException ex)
            {
                var errorResult = new T();

                errorResult.SetError(ex.Message);
                errorResult.Exception = ex;
                // For unhandled API errors, the address carried by the exception is kept in
                // Metadata.
                errorResult.Result = ResponseResult.None;
                errorResult.Metadata = new HttpMetadata
                {
                    RequestUri = ex.ApiAddress
                };
                
                return errorResult;
            }
            catch (Exception ex)
            {
                // Every other exception, cancellation included, ends here with Result None.
                var errorResult = new T();

                errorResult.SetError(ex.Message);
                errorResult.Exception = ex;
                errorResult.Result = ResponseResult.None;
                
                return errorResult;
            }
        }
    }
}

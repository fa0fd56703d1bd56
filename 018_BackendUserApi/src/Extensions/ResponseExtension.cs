/*
 * Turns a pending HTTP call into a typed backend response that either holds the mapped result or
 * describes the failure. Execute awaits the request and times it, then hands the message and
 * elapsed time to a ResponseMapper. If anything fails, it builds an empty response with timing
 * metadata, and PopulateErrorResponse fills in the error. PopulateErrorResponse chooses the error
 * text, Result and request address from the exception type.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Model.Exceptions;
using Backend.UserApi.Mappers;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Extensions
{
    internal static class ResponseExtension
    {
        /// <summary>
        /// Returns a T in both the success and the failure path: a mapped response, or one whose
        /// error fields were filled by PopulateErrorResponse.
        /// </summary>
        internal static async Task<T> Execute<T>(this Task<HttpResponseMessage> method, Uri address, ResponseMapper<T> responseMapper)
            where T : BaseBackendResponse, new()
        {
            // The timer covers only the wait for the HTTP reply; mapping time is not included in
            // the Duration passed on.
            var sw = Stopwatch.StartNew();
            var result = default(T);
            try
            {
                try
                {
                    var httpResult = await method.ConfigureAwait(false);
                    sw.Stop();

                    result = await responseMapper.FromResponse(httpResult, sw.Elapsed)
                        .ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    sw.Stop();
                    // The response is created here, before the rethrow, so the outer catch blocks
                    // have an instance to fill; the true argument also allows a non-public
                    // parameterless constructor.
                    result = (T)Activator.CreateInstance(typeof(T), true);

                    result.Metadata = new HttpMetadata { Duration = sw.Elapsed, RequestUri = address };

                    // Rethrows with the original stack trace so the outer handlers see the real
                    // exception type, AggregateException included.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
                    throw;
                }
            }
            catch (AggregateException aex)
            {
                // Picks a BackendApiRequestException from the aggregate when there is one, so its
                // socket code and metadata survive; otherwise it takes the first inner exception.
                // An aggregate with no inner exceptions is reported as itself.
                var ex = aex.InnerExceptions.FirstOrDefault(p =>
                             p is BackendApiRequestException)
                             ?? aex.InnerExceptions.FirstOrDefault();

                if (ex != null)
                {
                    result.PopulateErrorResponse(ex);
                }
                else
                {
                    result.PopulateErrorResponse(aex);
                }
            }
            catch (Exception ex)
            {
                result.PopulateErrorResponse(ex);
            }

            return result;
        }
        internal static void PopulateErrorResponse(this BaseResponse response, Exception ex)
        {
            // Stores the unwrapped inner exception when one exists; the PingException check at the
            // end looks at this stored value, not at ex.
            response.Exception = ex.InnerException ?? ex;

            if (response is BaseBackendResponse baseBackendResponse)
            {
                // Ensures later branches can set Metadata.RequestUri without a null reference.
                response.Metadata = response.Metadata ?? new HttpMetadata();

                if (ex is BackendApiRequestException backendApiRequestException)
                {
                    // Replaces the timing metadata built by Execute with the metadata carried by
                    // the exception.
                    response.Metadata = backendApiRequestException.Metadata;
                    // With a socket code present and not None, the message becomes "<Name:number>
                    // Backend:message", for example "<Code:7> Backend:timeout"; otherwise it is
                    // the plain exception message.
                    var errorMessage = !backendApiRequestException.Metadata.SocketCode.HasValue
                        || backendApiRequestException.Metadata.SocketCode == LanguageDescription.Error_Code.None
                            ? backendApiRequestException.Message
                            : $"<{backendApiRequestException.Metadata.SocketCode}:{(int)backendApiRequestException.Metadata.SocketCode}> Backend:{backendApiRequestException.Message}";

                    baseBackendResponse.SetError(errorMessage);
                    baseBackendResponse.RawResult = backendApiRequestException.Message;
                    baseBackendResponse.Result = backendApiRequestException.ToResponseResult();
                }
                else if (ex is BackendAddressBlockedException backendAddressBlockedException)
                {
                    baseBackendResponse.SetError(backendAddressBlockedException.Message);
                    baseBackendResponse.Result = ResponseResult.ServerUnavailable;
                    baseBackendResponse.Metadata.RequestUri = backendAddressBlockedException.Address;
                }
                else if (ex is ApiUnhandledException apiUnhandledException)
                {
                    baseBackendResponse.SetError(apiUnhandledException.Message);
                    baseBackendResponse.Exception = apiUnhandledException;
                    baseBackendResponse.Result = ResponseResult.Error;
                    baseBackendResponse.Metadata.RequestUri = apiUnhandledException.ApiAddress;
                }
                else
                {
                    // Strips the standard AggregateException prefix so only the inner error text
                    // remains.
                    baseBackendResponse.SetError(ex.Message.Replace("One or more errors occurred. ", string.Empty));

                    baseBackendResponse.Exception = ex;
                    baseBackendResponse.Result = ResponseResult.Error;
                }

                // Runs after the type branches, so a wrapped PingException always ends as
                // NoInternetConnection, overriding the Result set above.
                if (response.Exception is PingException)
                {
                    baseBackendResponse.Result = ResponseResult.NoInternetConnection;
                }
            }
        }
    }
}

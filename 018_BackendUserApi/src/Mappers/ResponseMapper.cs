/*
 * Extends the raw mapping for backend replies that carry a result string. That string is mapped to
 * a ResponseResult and stored with SetResult. An error text, or a NotAuthorized result, is then
 * turned into an error on the response.
 */
using Backend.UserApi.Responses;
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;
using Backend.UserApi.Misc;
using Backend.UserApi.Model.Enums;

namespace Backend.UserApi.Mappers
{
    internal abstract class ResponseMapper<T> : RawResponseMapper<T> where T : BaseBackendResponse, new()
    {
        protected override T FromResponse(string content, HttpResponseMessage message)
        {
            try
            {
                T response = base.FromResponse(content, message);
                string data = response.RawResult;

                var result = Parse(data);
                response.SetResult(data, result);

                // A NotAuthorized result with no Error text uses the raw result string as the
                // error message.
                if (!string.IsNullOrEmpty(response.Error) || response.Result == ResponseResult.NotAuthorized)
                {
                    string error = response.Error ?? response.RawResult;
                    response.SetError(error);
                }

                return response;
            }
            catch (SerializationException ex)
            {
                // The new instance is created with non-public constructors allowed. It carries
                // only the error message, and the metadata from the base mapping is lost.
                T errorResponse = (T)Activator.CreateInstance(typeof(T), true);
                errorResponse.SetError(ex.Message);
                return errorResponse;
            }
        }

        /// <summary>
        /// Looks up the result string case-insensitively, so "ok" and "OK" compare equal. Null,
        /// empty or unknown text gives None.
        /// </summary>
        private static ResponseResult Parse(string result)
        {
            if (string.IsNullOrEmpty(result))
            {
                return ResponseResult.None;
            }

            var match = ResponseResultRelation.ResponseResultPairs.FirstOrDefault(x => result.Equals(x.Key, StringComparison.OrdinalIgnoreCase));

            // FirstOrDefault returns a default pair with a null Key when nothing matches, which
            // marks the unknown case.
            if (match.Key == null)
            {
                return ResponseResult.None;
            }

            return match.Value;
        }
    }
}

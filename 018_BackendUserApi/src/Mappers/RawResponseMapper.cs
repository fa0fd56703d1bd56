/*
 * Provides the base mapping from an HTTP reply, or from an exception, to a response object of type
 * T. It attaches HttpMetadata such as the status code, request id and URI. The public async
 * FromResponse reads the body, calls the virtual string-based FromResponse that subclasses extend,
 * and then adds the mapping time to the duration passed in. The body is first checked to be JSON
 * and only then deserialized into T with DataContractJsonSerializer.
 */
using Backend.UserApi.Misc;
using Backend.UserApi.Model;
using Backend.UserApi.Model.Exceptions;
using Backend.UserApi.Responses;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;

namespace Backend.UserApi.Mappers
{
    internal abstract class RawResponseMapper<T> where T : BaseResponse, new()
    {
        /// <summary>
        /// Builds a response for a request that never produced a reply. It reuses the exception's
        /// metadata when there is some, and otherwise uses empty metadata.
        /// </summary>
        internal virtual T FromException(Exception ex)
        {
            var result = new T { Exception = ex };

            if (ex is BackendApiRequestException bre)
            {
                result.Metadata = bre.Metadata;
            }
            else
            {
                result.Metadata = new HttpMetadata();
            }

            return result;
        }

        internal async Task<T> FromResponse(HttpResponseMessage message, TimeSpan duration)
        {
            var stopWatch = System.Diagnostics.Stopwatch.StartNew();
            string content = await message.Content.ReadAsStringAsync().ConfigureAwait(false);
            T result = FromResponse(content, message);
            stopWatch.Stop();

            // The duration passed in is extended by the time spent reading and mapping the body.
            result.Metadata.Duration = duration + stopWatch.Elapsed;

            return result;
        }

        /// <summary>
        /// Never throws. Any failure is returned inside T, together with whatever metadata was
        /// built before it.
        /// </summary>
        protected virtual T FromResponse(string content, HttpResponseMessage message)
        {
            HttpMetadata metadata = null;

            try
            {
                metadata = new HttpMetadata
                {
                    StatusCode = message.StatusCode,
                    RequestId = message.Headers.Contains(HeaderTag.RequestId) ? message.Headers.GetValues(HeaderTag.RequestId).FirstOrDefault() : string.Empty,
                    RequestUri = message.RequestMessage.RequestUri,
                    RawError = message.StatusCode != HttpStatusCode.OK ? content : null
                };

                // An empty or non-JSON body yields a default T that carries only metadata.
                if (string.IsNullOrEmpty(content) || !IsJson(content))
                {
                    return new T { Metadata = metadata };
                }

                var serializer = new DataContractJsonSerializer(typeof(T));

                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(content)))
                {
                    T result = serializer.ReadObject(ms) as T;
                    result.Metadata = metadata;
                    return result;
                }
            }
            catch (Exception ex)
            {
                return new T { Metadata = metadata, Exception = ex };
            }
        }

        /// <summary>
        /// Checks whether the text parses as a whole as JSON of any shape. Any exception counts as
        /// false.
        /// </summary>
        private static bool IsJson(string str)
        {
            try
            {
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(str)))
                {
                    var _ = new DataContractJsonSerializer(typeof(object)).ReadObject(ms);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}

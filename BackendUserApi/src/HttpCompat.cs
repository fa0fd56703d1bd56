using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Backend.UserApi
{
    /// <summary>
    /// The members of newer HttpClient versions this library calls, in the form .NET Framework 4.8 has them.
    /// </summary>
    internal static class HttpCompat
    {
        /// <summary>
        /// Reads the content as a string; the token is checked before and after the read.
        /// </summary>
        public static async Task<string> ReadAsStringAsync(this HttpContent content, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            var text = await content.ReadAsStringAsync().ConfigureAwait(false);
            token.ThrowIfCancellationRequested();
            return text;
        }

        extension(HttpRequestException exception)
        {
            /// <summary>
            /// .NET Framework's HttpRequestException carries no status code, so there is none to give.
            /// </summary>
            public HttpStatusCode? StatusCode => null;
        }
    }
}

using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Foundation.Common.Web
{
    public static class HttpContentExtensions
    {
        /// <summary>
        /// Reads the JSON body as <typeparamref name="T"/>; default for an empty body.
        /// </summary>
        public static async Task<T> ReadAsJsonAsync<T>(this HttpContent content)
        {
            var text = await content.ReadAsStringAsync().ConfigureAwait(false);
            return string.IsNullOrWhiteSpace(text) ? default! : JsonConvert.DeserializeObject<T>(text)!;
        }
    }
}

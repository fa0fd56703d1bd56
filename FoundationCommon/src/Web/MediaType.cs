using System.Net.Http.Headers;

namespace Foundation.Common.Web
{
    /// <summary>
    /// Media types the channels send and accept; each read gives a new header value, so callers
    /// may change theirs.
    /// </summary>
    public static class MediaType
    {
        public static MediaTypeWithQualityHeaderValue Json => new MediaTypeWithQualityHeaderValue("application/json");

        public static MediaTypeWithQualityHeaderValue OctetStream => new MediaTypeWithQualityHeaderValue("application/octet-stream");
    }
}

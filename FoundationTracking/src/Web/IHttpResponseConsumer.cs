using System.Net.Http;

namespace Foundation.Tracking.Web
{
    /// <summary>
    /// Consumer for HTTP responses, used to track information about the web traffic.
    /// </summary>
    public interface IHttpResponseConsumer
    {
        void Consume(HttpResponseMessage responseMessage);
    }
}

using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Foundation.Common.Web
{
    /// <summary>
    /// Sends requests to addresses relative to one base address, with the same parameters for
    /// every request.
    /// </summary>
    public interface IHttpChannel : IDisposable
    {
        Uri BaseAddress { get; }

        HttpChannelRequest CreateRequest(HttpMethod method, Uri relativeUri, HttpContent? content = null);

        HttpChannelRequest CreateRequest(HttpMethod method, string relativeUri, HttpContent? content = null);

        void UpdateBaseAddress(Uri baseAddress);

        void UpdateParameters(ChannelParameters parameters);

        /// <summary>
        /// Drops the open connections, so the next request connects anew.
        /// </summary>
        Task Recycle(bool force);
    }
}

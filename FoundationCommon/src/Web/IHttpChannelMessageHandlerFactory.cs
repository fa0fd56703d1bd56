using System.Net.Http;

namespace Foundation.Common.Web
{
    /// <summary>
    /// Creates the message handler of an <see cref="HttpChannel"/> from its parameters.
    /// </summary>
    public interface IHttpChannelMessageHandlerFactory
    {
        HttpMessageHandler Create(ChannelParameters parameters);
    }
}

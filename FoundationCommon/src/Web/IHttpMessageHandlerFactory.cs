using System;
using System.Net.Http;

namespace Foundation.Common.Web
{
    /// <summary>
    /// Creates the message handler an API client sends its requests through.
    /// </summary>
    public interface IHttpMessageHandlerFactory
    {
        /// <param name="consumerType">The client the handler is made for.</param>
        HttpMessageHandler Create(Type consumerType);
    }
}

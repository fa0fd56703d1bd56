using System;
using Foundation.Annotations;

namespace Foundation.Common.Web
{
    public sealed class HttpChannelFactory : IHttpChannelFactory
    {
        private readonly IHttpChannelMessageHandlerFactory _messageHandlerFactory;

        public HttpChannelFactory(IHttpChannelMessageHandlerFactory messageHandlerFactory)
        {
            _messageHandlerFactory = Check.NotNull(messageHandlerFactory, nameof(messageHandlerFactory));
        }

        public HttpChannel Create(Uri baseAddress, ChannelParameters parameters)
        {
            Check.NotNull(baseAddress, nameof(baseAddress));
            Check.NotNull(parameters, nameof(parameters));

            return new HttpChannel(baseAddress, parameters, _messageHandlerFactory);
        }
    }
}

using System.Net;
using System.Net.Http;
using Foundation.Annotations;

namespace Foundation.Common.Web
{
    /// <summary>
    /// Gives each channel its own client handler: no cookies, no automatic redirects, compressed
    /// responses accepted, and the channel's certificate check.
    /// </summary>
    public sealed class HttpChannelMessageHandlerFactory : IHttpChannelMessageHandlerFactory
    {
        public HttpMessageHandler Create(ChannelParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));

            var handler = new HttpClientHandler
            {
                AllowAutoRedirect = false,
                UseCookies = false,
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
            };

            var validator = parameters.CertificateValidator;
            if (validator != null)
            {
                handler.ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => validator(certificate, chain, errors);
            }

            return handler;
        }
    }
}

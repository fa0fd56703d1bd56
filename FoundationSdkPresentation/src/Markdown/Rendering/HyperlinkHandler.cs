/*
 * Opens a clicked link by handing its absolute URI string to Process.Start, but only for absolute
 * http, https or mailto URIs; any other URI is ignored without error.
 */
using System;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.Markdown.Rendering
{
    internal sealed class HyperlinkHandler : IHyperlinkHandler
    {
        public void Handle(Uri uri)
        {
            Check.NotNull(uri, nameof(uri));
            if (!IsWebLink(uri))
                return;

            System.Diagnostics.Process.Start(uri.AbsoluteUri);
        }

        private static bool IsWebLink(Uri uri)
        {
            // The IsAbsoluteUri test comes first because reading Scheme on a relative Uri throws.
            return uri.IsAbsoluteUri
                && (string.Equals(uri.Scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(uri.Scheme, Uri.UriSchemeMailto, StringComparison.OrdinalIgnoreCase));
        }
    }
}

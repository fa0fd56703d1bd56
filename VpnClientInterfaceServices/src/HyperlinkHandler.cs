/*
 * Opens a hyperlink by passing the URI's string form to Process.Start after a null check.
 */
using System;
using System.Diagnostics;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.Markdown;

namespace Vpn.Client.Interface.Services
{
    public sealed class HyperlinkHandler : IHyperlinkHandler
    {
        public void Handle([NotNull] Uri uri)
        {
            Check.NotNull(uri, nameof(uri));

            Process.Start(uri.ToString());
        }
    }
}

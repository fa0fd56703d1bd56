using Foundation.Annotations;

using Suite.Common.Browser;

namespace Suite.Client.Presentation.Actions
{
    internal sealed partial class OpenBrowserActionCommandFactory
    {
        /// <summary>
        /// Takes the promotion actions of type "Browse", which open their link in the browser.
        /// </summary>
        public OpenBrowserActionCommandFactory(IBrowserService browserService)
            : base("Browse")
        {
            Check.NotNull(browserService, nameof(browserService));

            _BrowserService = browserService;
        }
    }
}

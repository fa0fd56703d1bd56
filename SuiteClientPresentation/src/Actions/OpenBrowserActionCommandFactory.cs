/*
 * Builds a command that, when run, opens the action's BrowseToUrl through the browser service.
 */
using Foundation.Promotions;
using Foundation.Sdk.Presentation.ViewModels.Commands;

using Suite.Common.Browser;

namespace Suite.Client.Presentation.Actions
{
    internal sealed partial class OpenBrowserActionCommandFactory : SpecificActionCommandFactory
    {
        private readonly IBrowserService _BrowserService;

        public override IPresentationCommand Create(PromotionAction promotionAction)
        {
            return new DelegateCommand(() =>
            {
                // The URL is read when the command runs, not when it is created; a null URL makes
                // the run do nothing.
                if (promotionAction.BrowseToUrl == null)
                {
                    return;
                }
                _BrowserService.OpenUrl(promotionAction.BrowseToUrl);
            });
        }
    }
}

/*
 * A footer that exposes only a SuitePartner value.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Common.Account;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IFooterViewModel : IViewModel
    {
        SuitePartner Partner { get; }
    }
}

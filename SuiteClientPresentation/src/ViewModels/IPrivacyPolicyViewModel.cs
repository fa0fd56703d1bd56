/*
 * Privacy policy page that exposes only its header.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Header;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IPrivacyPolicyViewModel : IViewModel
    {
        IHeaderViewModel Header { get; }
    }
}

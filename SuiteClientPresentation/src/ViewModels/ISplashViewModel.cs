/*
 * Splash screen data: its header and an IsConnecting flag.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Header;

namespace Suite.Client.Presentation.ViewModels
{
    public interface ISplashViewModel : IViewModel
    {
        IHeaderViewModel Header { get; }

        bool IsConnecting { get; }
    }
}

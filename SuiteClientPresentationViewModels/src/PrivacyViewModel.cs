/*
 * Backs a navigation page with one asynchronous command that asks the launcher service to start
 * its application. An InvalidOperationException from the start is shown as a toast message, and
 * the command's task then waits five seconds before it completes.
 */
using Suite.Client.Localization;
using Suite.Client.Launchers;
using Suite.Client.Presentation.ViewModels.Toasts;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using System;
using System.Threading.Tasks;

namespace Suite.Client.Presentation.ViewModels;

public class PrivacyViewModel : ViewModel, IPrivacyViewModel, INavigationPageViewModel
{
    #region Constructor

    private readonly IUltraVpnLauncherService _ultraVpnLauncherService;
    private readonly IMessageToastService _messageToastService;
    private readonly IAsyncPresentationCommand _activateCommand;

    public PrivacyViewModel(
        IUltraVpnLauncherService ultraVpnLauncherService,
        IMessageToastService messageToastService
    )
    {
        _ultraVpnLauncherService = Check.NotNull(ultraVpnLauncherService, nameof(ultraVpnLauncherService));
        _messageToastService = Check.NotNull(messageToastService, nameof(messageToastService));
        // The command runs OpenUltraVpnAction, so its task covers both the launch attempt and the
        // trailing delay.
        _activateCommand = new AsyncCommand(OpenUltraVpnAction);
    }

    #endregion
    
    #region Properties

    public IAsyncPresentationCommand ActivateCommand => _activateCommand;

    #endregion

    public async Task OpenUltraVpnAction()
    {
        try
        {
            // Only InvalidOperationException becomes a toast; any other exception still leaves the
            // method, but only after the finally block's delay.
            try
            {
                await _ultraVpnLauncherService.StartUltraVpnAsync().ConfigureAwait(false);
            }
            catch (InvalidOperationException)
            {
                _messageToastService.Show(Text.PrivacyView.NoActiveTabError);
            }
        }
        finally
        {
            // This runs after success, after the toast, or before an exception propagates, so the
            // returned task ends no sooner than five seconds after the launch attempt.
            await Task.Delay(5000).ConfigureAwait(false);
        }
    }
}

/*
 * Routes the wizard's first-page choices to other pages through the navigation service: setup and
 * auto-scan issues both lead to the cleanup page, while other issues lead to the dashboard in full
 * mode or the send-or-save page otherwise. Both dependencies are checked for null at construction.
 */
using System.Windows.Input;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
namespace Suite.Diagnostics.Presentation.ViewModels
{
    internal sealed class WizardMainViewModel : ViewModel, IWizardMainViewModel
    {
        private readonly INavigationService _navigationService;

        private readonly IRunOptions _options;

        private readonly ICommand _setupIssuesCommand;

        private readonly ICommand _autoScanIssuesCommand;

        private readonly ICommand _otherIssuesCommand;

        public WizardMainViewModel(INavigationService navigationService, IRunOptions runOptions)
        {
            Check.NotNull(navigationService, nameof(navigationService));

            Check.NotNull(runOptions, nameof(runOptions));

            _navigationService = navigationService;

            _options = runOptions;

            // One RelayCommand instance serves both SetupIssuesCommand and AutoScanIssuesCommand,
            // so the two buttons behave identically; giving one its own target needs a separate
            // command.
            _setupIssuesCommand = _autoScanIssuesCommand = new RelayCommand(OnCleanupCommandExecute);

            _otherIssuesCommand = new RelayCommand(OnOtherIssuesCommandClicked);
        }

        public ICommand SetupIssuesCommand => _setupIssuesCommand;
        public ICommand AutoScanIssuesCommand => _autoScanIssuesCommand;
        public ICommand OtherIssuesCommand => _otherIssuesCommand;
        private void ShowSrsCommand()
        {
            // FullMode is read on each click, so its current value picks the page.
            if (_options.FullMode)
            {
                _navigationService.Navigate<IDashboardViewModel>();
            }
            else
                _navigationService.Navigate<ISendOrSaveViewModel>();
        }

        private void OnCleanupCommandExecute(object e)
        {
            _navigationService.Navigate<ICleanupInstallationViewModel>();
        }

        private void OnOtherIssuesCommandClicked(object e)
        {
            ShowSrsCommand();
        }
    }
}

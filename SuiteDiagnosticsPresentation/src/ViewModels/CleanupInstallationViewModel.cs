using System.Threading.Tasks;
using System.Windows.Input;

using Foundation.Annotations;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;

using Suite.Diagnostics.Services;

namespace Suite.Diagnostics.Presentation.ViewModels
{
    /// <summary>
    /// Provides data for and behavior related to cleanup of an installation.
    /// </summary>
    internal sealed class CleanupInstallationViewModel : ViewModel
                                                       , ICleanupInstallationViewModel
                                                       , ICleanableComponent
    {
        private readonly INavigationService _navigationService;
        private readonly IInstallerCleanupRunner _installerCleanupRunner;
        private readonly ICommand _backCommand;
        private readonly ICommand _cleanupCommand;
        /// <summary>
        /// Initializes a new instance of the <see cref="CleanupInstallationViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">
        /// The <see cref="INavigationService"/> used for navigation.
        /// </param>
        /// <param name="installerCleanupRunner">
        /// The <see cref="IInstallerCleanupRunner"/> used for performing the cleanup.
        /// </param>
        public CleanupInstallationViewModel(INavigationService navigationService, IInstallerCleanupRunner installerCleanupRunner)
        {
            // A null dependency fails here, at construction, rather than later when a command
            // first runs.
            Check.NotNull(navigationService, nameof(navigationService));
            Check.NotNull(installerCleanupRunner, nameof(installerCleanupRunner));

            _navigationService = navigationService;
            _installerCleanupRunner = installerCleanupRunner;

            // The commands are built once and kept in readonly fields, so every binding gets the
            // same instances for the life of this object.
            _backCommand = new RelayCommand(OnBack);
            _cleanupCommand = new RelayCommand(OnCleanupAsync);
        }
        /// <summary>
        /// Gets the <see cref="ICommand"/> that is invoked to navigate back.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                return _backCommand;
            }
        }
        /// <summary>
        /// Gets the <see cref="ICommand"/> that is invoked to perform the cleanup.
        /// </summary>
        public ICommand CleanupCommand
        {
            get
            {
                return _cleanupCommand;
            }
        }
        private void RunCleanup()
        {
            _installerCleanupRunner.Run();
        }
        private void OnBack(object e)
        {
            _navigationService.NavigateBack();
        }
        private async Task OnCleanupAsync(object e)
        {
            // Task.Run moves the Run call off the thread that invoked the command. Nothing follows
            // the await, so resuming without the captured context touches no view state.
            await System.Threading.Tasks.Task.Run(RunCleanup).ConfigureAwait(false);
        }
    }
}

/*
 * Drives a tab for the TotalCleaner tool and exposes commands and state for binding. The current
 * TotalCleanerState lives in the injected service rather than in the view model, so each write
 * goes to the service and is then announced with RaisePropertyChanged. On initialization it
 * queries activation status and installation to choose between Install and Inactive, unless the
 * state is already Active. Activate opens the product URL, then checks status and enrolls if
 * needed. Open runs the launcher on the thread pool while IsBusy is set, and the help and download
 * commands only open URLs.
 */
#region Using directives

using System;
using System.Threading.Tasks;
using NLog;
using Suite.Client.Account;
using Suite.Client.Launchers;
using Suite.Client.Localization.Properties.Aura;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Common.Browser;
using Suite.Client.Presentation.ViewModels.Menu;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Common.Account;
using Foundation.Annotations;

#endregion

namespace Suite.Client.Av.Presentation.ViewModels.Tabs
{
    /// <summary>
    /// <para>
    /// TotalCleanerViewModel
    /// </para>
    /// </summary>
    internal sealed class TotalCleanerViewModel : ViewModel, ITotalCleanerViewModel
    {
        #region Fields
        /// <summary>
        /// Used only by Open, to record launch failures before a toast is shown.
        /// </summary>
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds the shared TotalCleanerState and ActivationKey that this view model re-exposes
        /// without caching.
        /// </summary>
        private readonly ITotalCleanerService _totalCleanerService;
        private readonly IBrowserService _browserService;
        private readonly IExternalUrlsSource _externalUrlsSource;
        private readonly ITotalCleanerLauncherService _totalCleanerLauncherService;
        private readonly IMessageToastService _messageToastService;

        /// <summary>
        /// Backing field for IsBusy; it is true while Open or the initial status query runs.
        /// </summary>
        private bool _isBusy;

        private readonly IPresentationCommand _activateCommand;
        private readonly IPresentationCommand _continueCommand;
        private readonly IPresentationCommand _openCommand;
        private readonly IPresentationCommand _getHelpCommand;
        private readonly IPresentationCommand _downloadAgainCommand;
        #endregion

        #region Constructors
        /// <summary>
        /// <para>
        /// TotalCleanerViewModel
        /// </para>
        /// </summary>
        public TotalCleanerViewModel(ITotalCleanerService totalCleanerService, IBrowserService browserService,
            IExternalUrlsSource externalUrlsSource, IMessageToastService messageToastService,
            ITotalCleanerLauncherService totalCleanerLauncherService)
        {
            Check.NotNull(totalCleanerService, nameof(totalCleanerService));
            Check.NotNull(browserService, nameof(browserService));
            Check.NotNull(externalUrlsSource, nameof(externalUrlsSource));
            Check.NotNull(messageToastService, nameof(messageToastService));
            Check.NotNull(totalCleanerLauncherService, nameof(totalCleanerLauncherService));

            _totalCleanerService = totalCleanerService;
            _browserService = browserService;
            _externalUrlsSource = externalUrlsSource;
            _messageToastService = messageToastService;
            _totalCleanerLauncherService = totalCleanerLauncherService;

            // Open returns a Task, so it is wrapped in AsyncCommand. Activate is async void, so
            // its DelegateCommand cannot await it.
            _activateCommand = new DelegateCommand(Activate);
            _continueCommand = new DelegateCommand(Continue);
            _openCommand = new AsyncCommand(Open);
            _getHelpCommand = new DelegateCommand(GetHelp);
            _downloadAgainCommand = new DelegateCommand(DownloadAgain);
        }
        #endregion

        #region Properties
        /// <summary>
        /// <para>
        /// Gets the ActivateCommand property.
        /// </para>
        /// </summary>
        public IPresentationCommand ActivateCommand { get { return _activateCommand; } }

        /// <summary>
        /// <para>
        /// Gets the ContinueCommand property.
        /// </para>
        /// </summary>
        public IPresentationCommand ContinueCommand { get { return _continueCommand; } }

        /// <summary>
        /// <para>
        /// Gets the OpenCommand property.
        /// </para>
        /// </summary>
        public IPresentationCommand OpenCommand { get { return _openCommand; } }

        /// <summary>
        /// <para>
        /// Gets the GetHelpCommand property.
        /// </para>
        /// </summary>
        public IPresentationCommand GetHelpCommand { get { return _getHelpCommand; } }

        /// <summary>
        /// <para>
        /// Gets the DownloadAgainCommand property.
        /// </para>
        /// </summary>
        public IPresentationCommand DownloadAgainCommand { get { return _downloadAgainCommand; } }

        /// <summary>
        /// <para>
        /// Gets the Header property.
        /// </para>
        /// </summary>
        public string Header { get { return Resources.TotalCleaner_Title; } }

        /// <summary>
        /// <para>
        /// Gets or sets the IsBusy property.
        /// </para>
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value, nameof(IsBusy)); }
        }

        /// <summary>
        /// There is no backing field, so a binding only sees a change after RaisePropertyChanged is
        /// called for this name.
        /// </summary>
        public TotalCleanerState TotalCleanerState { get { return _totalCleanerService.TotalCleanerState; } }

        public string ActivationKey { get { return _totalCleanerService.ActivationKey; } }
        #endregion

        #region Methods

        private async void Activate()
        {
            // The URL opens before any status check, so the browser is shown even if activation
            // later fails.
            _browserService.OpenUrl(_externalUrlsSource.GetTotalCleanerUrl());
            // Because of ConfigureAwait(false), the code after this await, including
            // RaisePropertyChanged, may run off the thread that invoked the command.
            TotalCleanerStatus status = await _totalCleanerService.TotalCleanerStatus().ConfigureAwait(false);
            if (!status.IsActivated)
            {
                // Enrollment is attempted only when the first status check reports the tool as not
                // activated, and its result is checked again.
                status = await _totalCleanerService.TotalCleanerEnroll().ConfigureAwait(false);
                if (!status.IsActivated)
                {
                    // On failure the method returns before changing the state, so
                    // TotalCleanerState keeps its previous value and no change is raised.
                    _messageToastService.Show(Resources.TotalCleaner_ErrorMessage, true,
                        ActionTrackingKeys.TotalCleanerActivation);
                    return;
                }
            }
            // Reached when either the status check or the enrollment reports activation. Both
            // properties are raised because each is read through the service.
            _totalCleanerService.TotalCleanerState = TotalCleanerState.Active;
            RaisePropertyChanged(nameof(TotalCleanerState));
            RaisePropertyChanged(nameof(ActivationKey));
        }

        private void Continue()
        {
            // Example: if the launcher reports the tool as installed, the state becomes Install;
            // otherwise it becomes Inactive. Activation status is not consulted here.
            if (_totalCleanerLauncherService.IsTotalCleanerInstalled())
                _totalCleanerService.TotalCleanerState = TotalCleanerState.Install;
            else
                _totalCleanerService.TotalCleanerState = TotalCleanerState.Inactive;
            RaisePropertyChanged(nameof(TotalCleanerState));
        }

        private async Task Open()
        {
            // Set before the launch so the view shows busy for the whole attempt. The finally
            // block clears it on success or failure.
            IsBusy = true;
            try
            {
                // Task.Run moves the launcher call off the calling thread. Only
                // InvalidOperationException is caught here; any other exception reaches the
                // AsyncCommand.
                await Task.Run(StartTotalCleanerInstalltion).ConfigureAwait(false);
            }
            catch (InvalidOperationException ex)
            {
                _logger.Error(ex);
                _messageToastService.Show(Resources.TotalCleaner_ErrorMessage, true, ActionTrackingKeys.StartInstall);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void StartTotalCleanerInstalltion()
        {
            _totalCleanerLauncherService.StartTotalCleaner();
        }

        private void GetHelp()
        {
            _browserService.OpenUrl(_externalUrlsSource.GetTotalCleanerHelpUrl());
        }

        private void DownloadAgain()
        {
            _browserService.OpenUrl(_externalUrlsSource.GetTotalCleanerUrl());
        }

        protected override void OnInitialize()
        {
            // InitializeAsync is not awaited, so base.OnInitialize runs as soon as InitializeAsync
            // reaches its first await.
            InitializeAsync();
            base.OnInitialize();
        }

        private async void InitializeAsync()
        {
            IsBusy = true;
            try
            {
                // An Active state skips the status query entirely. This return still passes
                // through finally, so IsBusy is reset.
                if (TotalCleanerState == TotalCleanerState.Active) return;
                TotalCleanerStatus status = await _totalCleanerService.TotalCleanerStatus().ConfigureAwait(false);
                // Example: activated and installed gives Install. Activated but not installed
                // gives Install, which the next check then overwrites with Inactive. Not activated
                // gives Inactive either way.
                _totalCleanerService.TotalCleanerState = status.IsActivated ? TotalCleanerState.Install : TotalCleanerState.Inactive;
                if(!_totalCleanerLauncherService.IsTotalCleanerInstalled())
                _totalCleanerService.TotalCleanerState = TotalCleanerState.Inactive;
                // Raised once after both writes, so bindings never see the intermediate Install
                // value.
                RaisePropertyChanged(nameof(TotalCleanerState));
                RaisePropertyChanged(nameof(ActivationKey));
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}

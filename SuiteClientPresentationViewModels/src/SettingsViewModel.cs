/*
 * Backs the settings screen: it exposes the product version, user info, commands for account
 * management, legal pages, sign-out and the diagnostic tool, plus toggle groups built from
 * plugins. The boolean settings read and write straight through to the general settings store, and
 * ProvideSubscriptions binds that store's properties back to these properties so changes made
 * elsewhere reach the view. Sign-out and turning off automatic updates both go through a
 * confirmation dialog first, while the other commands act at once. The constructor checks and
 * stores the services and builds every command and toggle group, so the instance is fully usable
 * when construction returns.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Collections;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Diagnostics.Launcher;
using Foundation.Sdk;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using NLog;
using Suite.Client.Account;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Settings;
using Suite.Common.Browser;

#endregion

namespace Suite.Client.Presentation.ViewModels
{
    internal sealed class SettingsViewModel : ViewModel, ISettingsViewModel
    {
        #region Constructors

        public SettingsViewModel(IAuthControlService authControlService,
            IExternalUrlsSource externalUrlsSource,
            IBrowserService browserService,
            IGeneralSettings generalSettings,
            IProductInstance productInstance,
            IPluginCatalog<IFactory<ISettingsToggleViewModel>> settingsTogglePluginRegister,
            IMessageDialogService messageDialogService,
            IFactory<ICreateReportViewModel> createReportFactory,
            IDiagnosticsLauncher diagnosticsLauncher,
            IMessageToastService messageToastService,
            IUserInfo userInfo)
        {
            // Each dependency is checked before anything is stored or created, so a null argument
            // stops construction before any plugin view model is made.
            Check.NotNull(authControlService, nameof(authControlService));
            Check.NotNull(externalUrlsSource, nameof(externalUrlsSource));
            Check.NotNull(browserService, nameof(browserService));
            Check.NotNull(generalSettings, nameof(generalSettings));
            Check.NotNull(productInstance, nameof(productInstance));
            Check.NotNull(settingsTogglePluginRegister, nameof(settingsTogglePluginRegister));
            Check.NotNull(messageDialogService, nameof(messageDialogService));
            Check.NotNull(createReportFactory, nameof(createReportFactory));
            Check.NotNull(diagnosticsLauncher, nameof(diagnosticsLauncher));
            Check.NotNull(messageToastService, nameof(messageToastService));
            Check.NotNull(userInfo, nameof(userInfo));

            _authControlService = authControlService;
            _generalSettings = generalSettings;
            _messageDialogService = messageDialogService;
            _diagnosticsLauncher = diagnosticsLauncher;
            _messageToastService = messageToastService;

            // The version is read once here, so Version keeps the value from construction time.
            _version = productInstance.Version;

            // Each plugin factory creates one toggle view model. The results are sorted by their
            // Order attribute and grouped by Feature, giving one SettingsToggleViewModelGroup per
            // distinct feature that holds that feature's toggles. Each stage is also given Cleanup
            // callbacks for the view models or groups it produces.
            _toggleGroups = settingsTogglePluginRegister.Plugins
                .Select(factory => factory.Create(), vm => vm.Cleanup(), false)
                .OrderBy(OrderAttribute.GetOrder, true)
                .GroupBy(x => x.Feature, g => new SettingsToggleViewModelGroup(g.Key, g.ToArray()),
                    vm => vm.Cleanup(), true);

            // The URL getters run inside the lambdas, so each execution asks externalUrlsSource
            // afresh rather than using a URL fixed at construction.
            _manageCommand = new DelegateCommand(
                () => browserService.OpenUrl(externalUrlsSource.GetAccountManagementUrl()));
            // SignOutAsync only opens the confirmation dialog; the sign-out itself runs from the
            // dialog's confirm button.
            _signOutCommand = new DelegateCommand(SignOutAsync);
            _privacyPolicyCommand = new DelegateCommand(
                () => browserService.OpenUrl(externalUrlsSource.GetPrivacyPolicyUrl()));
            _termsOfServiceCommand = new DelegateCommand(
                () => browserService.OpenUrl(externalUrlsSource.GetTermsOfServiceUrl()));
            // The second delegate gates the command: it can run only while the launcher reports
            // IsAvailable.
            _diagnosticCommand = new DelegateCommand(OnLaunchDiagnosticTool, () => _diagnosticsLauncher.IsAvailable);

            _userInfo = userInfo;
        }

        #endregion

        #region Fields

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly IAuthControlService _authControlService;
        private readonly IDiagnosticsLauncher _diagnosticsLauncher;
        private readonly IGeneralSettings _generalSettings;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IMessageToastService _messageToastService;

        private readonly Version _version;

        private readonly IUserInfo _userInfo;

        private readonly IPresentationCommand _manageCommand;
        private readonly IPresentationCommand _signOutCommand;
        private readonly IPresentationCommand _privacyPolicyCommand;
        private readonly IPresentationCommand _termsOfServiceCommand;
        private readonly IPresentationCommand _diagnosticCommand;

        private readonly IObservableReadOnlyCollection<ISettingsToggleViewModelGroup> _toggleGroups;

        #endregion

        #region Properties

        public Version Version => _version;

        public IUserInfo UserInfo => _userInfo;

        public IPresentationCommand ManageCommand => _manageCommand;

        public IPresentationCommand SignOutCommand => _signOutCommand;

        public IPresentationCommand PrivacyPolicyCommand => _privacyPolicyCommand;

        public IPresentationCommand TermsOfServiceCommand => _termsOfServiceCommand;

        public IPresentationCommand DiagnosticCommand => _diagnosticCommand;

        [Child]
        public IObservableReadOnlyCollection<ISettingsToggleViewModelGroup> ToggleGroups => _toggleGroups;

        /// <summary>
        /// The value lives in the general settings store, not in a field. The setter raises its
        /// notification and then writes the store, and the next two properties follow the same
        /// pattern.
        /// </summary>
        public bool ShowNotifications
        {
            get => _generalSettings.ShowNotifications;

            set
            {
                RaisePropertySet(value);
                _generalSettings.ShowNotifications = value;
            }
        }

        public bool StartMinimized
        {
            get => _generalSettings.StartMinimized;

            set
            {
                RaisePropertySet(value);
                _generalSettings.StartMinimized = value;
            }
        }

        public bool RunOnWindowsLaunch
        {
            get => _generalSettings.RunOnWindowsLaunch;

            set
            {
                RaisePropertySet(value);
                _generalSettings.RunOnWindowsLaunch = value;
            }
        }

        public bool AutoUpdateEnabled
        {
            get => _generalSettings.AutoUpdateEnabled;

            set
            {
                // Only turning updates off asks for confirmation; turning them on goes straight to
                // the store. For example, with updates on and value false, choosing Cancel makes
                // ShowDialog return false and the setter returns, which leaves the stored value
                // true and raises nothing.
                if (!value)
                {
                    if (!_messageDialogService.ShowDialog("Turning off automatic updates",
                        "Disabling automatic updates will prevent Quaderia information from being updated circa 2020.\n" +
                        "Please note that you might experience unexpected issues while using Quaderia after circa 2020 if you do not update.",
                        TrackingKeys.AutoUpdateDisable,
                        new CustomDialogButtonParameters("Disable updates", TrackingKeys.AutoUpdateDisableConfirm),
                        new CustomDialogButtonParameters("Cancel", TrackingKeys.AutoUpdateDisableCancel),
                        default(CancellationToken)
                    ))
                        return;
                }

                _generalSettings.AutoUpdateEnabled = value;
                // The value is read back, and the change is announced only if the store now holds
                // it, so a store that refuses the write causes no notification.
                if (_generalSettings.AutoUpdateEnabled == value)
                    RaisePropertySet(value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each Bind ties one settings-store property to the matching property here, so changes
        /// made to the store elsewhere reach bindings on this view model. The returned disposables
        /// end those bindings.
        /// </summary>
        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return Bind(() => _generalSettings.StartMinimized, () => StartMinimized);
            yield return Bind(() => _generalSettings.ShowNotifications, () => ShowNotifications);
            yield return Bind(() => _generalSettings.RunOnWindowsLaunch, () => RunOnWindowsLaunch);
            yield return Bind(() => _generalSettings.AutoUpdateEnabled, () => AutoUpdateEnabled);
        }

        #endregion

        #region Commands

        private void SignOutAsync()
        {
            // The dialog's result is discarded. Only the confirm button carries an Execute action,
            // so Cancel closes the dialog without signing out.
            _ = _messageDialogService.ShowDialog(
                "Sign out",
                "Are you sure you want to sign out of your Quaderia account on this computer?",
                TrackingKeys.SignOut,
                new CustomDialogButtonParameters("Sign out", TrackingKeys.SignOutConfirm) { Execute = SignOutCoreAsync },
                new CustomDialogButtonParameters("Cancel", TrackingKeys.SignOutCancel),
                CancellationToken.None);
        }

        private async Task SignOutCoreAsync()
        {
            try
            {
                // An AuthorizationException from sign-out is swallowed, so the confirm action
                // completes quietly. Any other exception propagates to whatever runs the button's
                // Execute.
                await _authControlService.SignOutAsync().ConfigureAwait(false);
            }
            catch (AuthorizationException)
            {
                // ignore
            }
        }

        private void OnLaunchDiagnosticTool()
        {
            // Any exception from launching is logged and then shown to the user as a toast with
            // its message, rather than escaping the command handler.
            try
            {
                _diagnosticsLauncher.LaunchDiagnosticApp(true);
                return;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to open diagnostic app");

                _messageToastService.Show("Diagnostic error: " + ex.Message, true,
                    TrackingKeys.DiagnosticsToolFailed, false);
            }
        }
        #endregion
    }
}

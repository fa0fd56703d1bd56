/*
 * Turns commands from the WSC into actions in this service. Initialize subscribes to the router's
 * WscCommandReceived event, and each command is dispatched by its ActionType. Every handled action
 * starts the client in the user session. Enable also turns on on-access protection when it is not
 * already on. ReportFalseDetection also starts an engine update in the background, and OpenAccount
 * opens the account management URL in a browser. Unknown action types are only logged as warnings.
 * Dispose removes the subscription, so no commands are handled after that.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Calvotor.Abstractions.OnAccessScan;
using Calvotor.Abstractions.Update;
using Calvotor.Common;
using Calvotor.Wsc.Communication;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Composition;
using NLog;
using Suite.Common.Browser;
using Suite.Service.ServiceProcess;

namespace Suite.Service.Av.Internal
{
    /// <summary>
    /// This <see cref="IContainerScopeService"/> initiates actions based on given commands from the wsc.
    /// </summary>
    internal sealed class WscIntegrationActionHandler
        : IContainerScopeService, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Marks the update started by ReportFalseDetection as triggered automatically; the same
        /// instance is reused for every such request.
        /// </summary>
        private static readonly Reason ReasonApplicationLaunchUpdateCheck = new Reason("ApplicationLaunchUpdateCheck", Reason.ReasonTrigger.Auto);

        private readonly IWscCommandRouter _wscCommandRouter;
        private readonly IClientLauncherService _clientLauncherService;
        private readonly IOnAccessScanSettingProvider _onAccessScanSettingProvider;
        private readonly IOnAccessScanSettingControls _onAccessScanSettingControls;
        private readonly IEngineUpdaterControls _engineUpdater;
        private readonly IExternalUrlsSource _externalUrlsSource;
        private readonly IBrowserService _browserService;

        public WscIntegrationActionHandler(
            [NotNull] IWscCommandRouter wscCommandRouter,
            [NotNull] IClientLauncherService clientLauncherService,
            [NotNull] IOnAccessScanSettingProvider onAccessScanSettingProvider,
            [NotNull] IOnAccessScanSettingControls onAccessScanSettingControls,
            [NotNull] IEngineUpdaterControls engineUpdater,
            [NotNull] IExternalUrlsSource externalUrlsSource,
            [NotNull] IBrowserService browserService)
        {
            Check.NotNull(wscCommandRouter, nameof(wscCommandRouter));
            Check.NotNull(clientLauncherService, nameof(clientLauncherService));
            Check.NotNull(onAccessScanSettingProvider, nameof(onAccessScanSettingProvider));
            Check.NotNull(onAccessScanSettingControls, nameof(onAccessScanSettingControls));
            Check.NotNull(engineUpdater, nameof(engineUpdater));
            Check.NotNull(externalUrlsSource, nameof(externalUrlsSource));
            Check.NotNull(browserService, nameof(browserService));

            _wscCommandRouter = wscCommandRouter;
            _clientLauncherService = clientLauncherService;
            _onAccessScanSettingProvider = onAccessScanSettingProvider;
            _onAccessScanSettingControls = onAccessScanSettingControls;
            _engineUpdater = engineUpdater;
            _externalUrlsSource = externalUrlsSource;
            _browserService = browserService;
        }

        public void Initialize()
        {
            _wscCommandRouter.WscCommandReceived += HandleWscCommandReceived;
        }

        public void Dispose()
        {
            _wscCommandRouter.WscCommandReceived -= HandleWscCommandReceived;
        }

        private void HandleWscCommandReceived(object sender, ValueEventArgs<ActionType> e)
        {
            var action = e.Value;

            // Logs every received command, including unsupported ones, before it is dispatched.
            Logger.Info("Triggering action for {ActionType}", action);
            switch (action)
            {

                case ActionType.StartGuiAutoStart:
                    HandleStartGuiAutoStart();
                    break;
                case ActionType.Enable:
                    // The returned task is not awaited, so the event handler returns once
                    // EnableAsync first yields; failures from EnableAsync are caught inside the
                    // method.
                    HandleEnableAsync();
                    break;
                case ActionType.OpenGui:
                    HandleOpenGui();
                    break;
                case ActionType.ReportFalseDetection:
                    HandleReportFalseDetection();
                    break;
                case ActionType.OpenAccount:
                    HandleOpenAccount();
                    break;
                default:
                    Logger.Warn("Unsupported ActionType");
                    break;
            }
        }

        private void HandleStartGuiAutoStart()
        {
            _clientLauncherService.StartInUserSession();
        }

        private async Task HandleEnableAsync()
        {
            // The client is launched before the state check, so it starts whatever the protection
            // state is.
            _clientLauncherService.StartInUserSession();

            // EnableAsync is called unless protection is already enabled, so a disabled or paused
            // protection is turned on; when enabled, this command only launches the client.
            if (_onAccessScanSettingProvider.State != AvOnAccessScanSettingState.Enabled)
            {
                try
                {
                    // ConfigureAwait(false) lets the continuation run without the captured
                    // context, because nothing after the await needs it.
                    await _onAccessScanSettingControls.EnableAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // The exception is reported and logged but not rethrown, so a failed enable
                    // stays inside this handler.
                    ExceptionPolicy.ReportException(ex);
                    Logger.Error(ex, CultureInfo.InvariantCulture, "Unexpected exception during {Operation}.", nameof(HandleEnableAsync));
                }
            }
        }

        private void HandleOpenGui()
        {
            _clientLauncherService.StartInUserSession();
        }

        private void HandleReportFalseDetection()
        {
            _clientLauncherService.StartInUserSession();
            // Task.Run moves the update onto the thread pool and the task is not awaited, so the
            // command handler returns at once.
            Task.Run(CheckForUpdatesAsync);
        }

        private void HandleOpenAccount()
        {
            _clientLauncherService.StartInUserSession();
            // The account URL is fetched from the source on each command rather than cached, so
            // later changes to it are picked up.
            _browserService.OpenUrl(_externalUrlsSource.GetAccountManagementUrl());
        }

        private Task CheckForUpdatesAsync()
        {
            return _engineUpdater.UpdateAsync(ReasonApplicationLaunchUpdateCheck);
        }
    }
}

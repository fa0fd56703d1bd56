/*
 * Launches the suite client in a user's session when the service starts or a user logs on, if that
 * user's run-on-Windows-launch setting allows it. Initialize subscribes to the logon event and
 * starts the startup check in the background, and Dispose unsubscribes. Both paths read the
 * setting for the current interactive user or, when not interactive, for the active session's
 * user. They then poll until a client process exists before asking the launcher to start it in the
 * user session. Failures in these background tasks are logged rather than thrown.
 */
using Foundation.Annotations;
using Foundation.Common.Process;
using Foundation.Composition;
using Microsoft.Win32;
using NLog;
using Suite.Service.Settings;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;

namespace Suite.Service.ServiceProcess
{
    internal sealed class ClientStartupOnLoadService : IContainerScopeService
    {
        private static readonly ILogger s_logger = LogManager.GetCurrentClassLogger();

        private readonly IServiceEvents _serviceEvents;
        private readonly IFirstRunStateService _firstRunState;
        private readonly IClientSettingsService _clientSettings;
        private readonly IClientLauncherService _clientLauncherService;

        public ClientStartupOnLoadService(
            IServiceEvents serviceEvents,
            IFirstRunStateService firstRunState,
            IClientSettingsService clientSettings,
            IClientLauncherService clientLauncherService)
        {
            Check.NotNull(serviceEvents, nameof(serviceEvents));
            Check.NotNull(firstRunState, nameof(firstRunState));
            Check.NotNull(clientSettings, nameof(clientSettings));
            Check.NotNull(clientLauncherService, nameof(clientLauncherService));

            _serviceEvents = serviceEvents;
            _firstRunState = firstRunState;
            _clientSettings = clientSettings;
            _clientLauncherService = clientLauncherService;
        }

        public void Initialize()
        {
            _serviceEvents.Logon += OnLogon;

            // NOTE: Should not be awaited to avoid unexpected delays in services loading
            Task.Run(() => StartClientStartOnLoadIfRequired());
        }

        public void Dispose()
        {
            // Unsubscribes from the service events listener:
            _serviceEvents.Logon -= OnLogon;
        }

        /// <summary>
        /// In an interactive process the current Windows identity's SID is used; a service runs
        /// non-interactively, so the SID of the active user session is taken instead.
        /// </summary>
        private static ClientIdentity GetClientIdentity()
        {
            if (Environment.UserInteractive)
            {
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    return new ClientIdentity(identity.User.Value);
                }
            }
            else
            {
                return new ClientIdentity(ImpersonalizationHelper.GetActiveUserSid());
            }
        }

        /// <summary>
        /// Runs on a pool thread so the event raiser is not blocked by the polling that may follow.
        /// </summary>
        private void OnLogon(object sender, EventArgs e)
        {
            Task.Run(() => StartClientOnLogonIfRequired());
        }

        private bool ShouldLaunchClientAfterServiceStart()
        {
            bool isFirstRun = _firstRunState.IsFirstRunAfterInstall;
            bool isFirstRunAfterUpdate = _firstRunState.IsFirstRunAfterUpdate;
            bool isFirstRunAfterModify = _firstRunState.IsFirstRunAfterModify;
            bool isRunOnWindowsLaunch = GetRunOnWindowsLaunchSettings();

            s_logger.Debug(CultureInfo.InvariantCulture,
                "FirstRun: {0} FirstRunAfterUpdate: {1} FirstRunAfterModify: {2} RunOnWindowsLaunch: {3}",
                isFirstRun,
                isFirstRunAfterUpdate,
                isFirstRunAfterModify,
                isRunOnWindowsLaunch);

            // Returns true only when none of the three first-run flags is set and the setting is
            // on; for example, a first run after update with the setting on yields false, so the
            // startup path does nothing.
            return (isFirstRun == false
                    && isFirstRunAfterUpdate == false
                    && isFirstRunAfterModify == false
                    && isRunOnWindowsLaunch == true);
        }

        private bool GetRunOnWindowsLaunchSettings()
        {
            try
            {
                // Check launch on Windows setting
                var clientIdentity = GetClientIdentity();
                using (var clientSettings = _clientSettings.GetSettings(clientIdentity))
                {
                    return clientSettings.RunOnWindowsLaunch;
                }
            }
            catch (Win32Exception ex)
            {
                s_logger.Error(ex, "GetActiveUserSid has failed");
            }

            return false;
        }

        private async Task OnLogOnAfterStartupAsync()
        {
            s_logger.Info("Client is not started yet, waiting for some time...");

            // Checks every 10 seconds for a process named by Constants.SuiteProcessName, with no
            // limit on attempts, and launches only once one is found.
            while (!IsClientLoaded())
            {
                s_logger.Debug("Client is not loaded yet, waiting before the next check");
                await Task.Delay(10000).ConfigureAwait(false);
            }

            _clientLauncherService.StartInUserSession();
        }

        /// <summary>
        /// Unlike the startup path, the logon path ignores the first-run flags and depends only on
        /// the setting.
        /// </summary>
        private async Task StartClientOnLogonIfRequired()
        {
            try
            {
                if (GetRunOnWindowsLaunchSettings())
                {
                    await OnLogOnAfterStartupAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                s_logger.Error(ex, "ClientStartupOnLoadService failure");
            }
        }

        private async Task StartClientStartOnLoadIfRequired()
        {
            try
            {
                if (ShouldLaunchClientAfterServiceStart())
                {
                    await OnLogOnAfterStartupAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                s_logger.Error(ex, "ClientStartupOnLoadService failure");
            }
        }


        internal static bool IsClientLoaded()
        {
            var processes = Process.GetProcessesByName(Constants.SuiteProcessName);
            // Each Process is disposed at once to release its handle; only the array length is
            // used afterwards.
            Array.ForEach(processes, p => p.Dispose());
            return processes.Length > 0;
        }
    }
}

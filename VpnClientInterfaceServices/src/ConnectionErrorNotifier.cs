/*
 * Turns connection failures into error notifications for the user. Initialize subscribes to
 * IConnectionStateInfo.FailedToConnect and Dispose removes the handler. Each failure first checks
 * network availability. With no network, every state except AdapterIsBusy becomes the no-internet
 * error; otherwise Notify maps the ConnectionFailedState to the matching IErrorNotificationService
 * call. For None and Unknown, the error shown depends on the chosen protocol setting and the user
 * type.
 */
using System;
using Vpn.Client.Infrastructure.Initialization;
using Vpn.Client.Services.Connection;
using Vpn.Client.Services.NetworkAvailability;
using Vpn.Client.Services.Subscription;
using Vpn.Client.Services.UserSettings;
using Vpn.Common.Rpc;
using Foundation.Annotations;
using Foundation.Common;

namespace Vpn.Client.Interface.Services
{
    internal sealed class ConnectionErrorNotifier : IDisposable, IInitializable
    {
        private readonly INetworkAvailabilityChecker networkAvailabilityChecker;
        private readonly IConnectionStateInfo connectionStateInfo;
        private readonly IErrorNotificationService errorNotificationService;
        private readonly IUserSettingsService userSettingsService;
        private readonly IUserService userService;

        public ConnectionErrorNotifier(
            INetworkAvailabilityChecker networkAvailabilityChecker,
            IConnectionStateInfo connectionStateInfo,
            IErrorNotificationService errorNotificationService, 
            IUserSettingsService userSettingsService, 
            IUserService userService)
        {
            // Each dependency is stored from the value Check.NotNull returns after checking it.
            this.userService = Check.NotNull(userService, nameof(userService));
            this.userSettingsService = Check.NotNull(userSettingsService, nameof(userSettingsService));
            this.networkAvailabilityChecker = Check.NotNull(networkAvailabilityChecker, nameof(networkAvailabilityChecker));
            this.connectionStateInfo = Check.NotNull(connectionStateInfo, nameof(connectionStateInfo));
            this.errorNotificationService = Check.NotNull(errorNotificationService, nameof(errorNotificationService));
        }

        /// <summary>
        /// These read-only wrappers return the matching fields unchanged, and the handlers below
        /// use them instead of the fields.
        /// </summary>
        private INetworkAvailabilityChecker NetworkAvailabilityChecker => this.networkAvailabilityChecker;
        private IConnectionStateInfo ConnectionStateInfo => this.connectionStateInfo;
        private IErrorNotificationService ErrorNotificationService => this.errorNotificationService;
        private IUserSettingsService UserSettingsService => this.userSettingsService;
        private IUserService UserService => this.userService;

        public void Initialize()
        {
            ConnectionStateInfo.FailedToConnect += ConnectionStateInfoOnFailedToConnect;
        }

        public void Dispose()
        {
            ConnectionStateInfo.FailedToConnect -= ConnectionStateInfoOnFailedToConnect;
        }

        private void ConnectionStateInfoOnFailedToConnect(object sender, ValueEventArgs<ConnectionFailedState> e)
        {
            // AdapterIsBusy is reported as itself even when the checker says the network is down.
            // For example, AdapterDisabled while offline shows the no-internet error instead of
            // the adapter-disabled one.
            if (NetworkAvailabilityChecker.IsNetworkAvailable || e.Value == ConnectionFailedState.AdapterIsBusy)
            {
                Notify(e.Value);
            }
            else
            {
                ErrorNotificationService.ShowNoInternetConnectionError();
            }
        }

        private void Notify(ConnectionFailedState state)
        {
            switch (state)
            {
                case ConnectionFailedState.AdapterIsBusy:
                    ErrorNotificationService.ShowAdapterBusyError();
                    break;
                case ConnectionFailedState.AdapterDisabled:
                    ErrorNotificationService.ShowAdapterDisabledError();
                    break;
                case ConnectionFailedState.AdapterRemoved:
                    ErrorNotificationService.ShowAdapterRemovedError();
                    break;
                case ConnectionFailedState.HardwareDisabled:
                    ErrorNotificationService.ShowHardwareDisabledError();
                    break;
                case ConnectionFailedState.AdapterError:
                    ErrorNotificationService.ShowAdapterError();
                    break;
                case ConnectionFailedState.IpCollision:
                    ErrorNotificationService.ShowIpCollisionError();
                    break;
                // None and Unknown share one branch with three outcomes. A protocol setting that
                // is present and not Chameleon gives the protocol settings error. Otherwise a
                // BusinessMsp user gets the location unavailable error, and anyone else gets the
                // generic cannot-connect error. For example, Protocol null with user type
                // BusinessMsp shows the location error.
                case ConnectionFailedState.None:
                case ConnectionFailedState.Unknown:
                    if (UserSettingsService.Protocol != null && UserSettingsService.Protocol.Value != "Chameleon")
                    {
                        ErrorNotificationService.ShowProtocolSettingsError();
                    }
                    else if (UserService.UserType == UserType.BusinessMsp)
                    {
                        ErrorNotificationService.ShowLocationUnavailableError();
                    }
                    else
                    {
                        ErrorNotificationService.ShowCantConnect();
                    }
                    break;
                case ConnectionFailedState.TrafficExceeded:
                    ErrorNotificationService.ShowTrafficExceeded();
                    break;
                case ConnectionFailedState.PlatformNotSupported:
                    ErrorNotificationService.ShowPlatformNotSupportedError();
                    break;
                // PauseForUnknownError is accepted but shows nothing.
                case ConnectionFailedState.PauseForUnknownError:
                    break;
                // Any enum value not listed above throws NotSupportedException from inside the
                // FailedToConnect handler, naming the unexpected state.
                default:
                    throw new NotSupportedException($"Not supported ConnectionState error state: {state}");
            }
        }
    }
}

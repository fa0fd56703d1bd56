/*
 * Registers the client's services as singletons in a Prism container and, after the container is
 * built, sets up startup behaviour. RegisterTypes adds the shared registrations first and then
 * calls the abstract RegisterAdditionalTypes, so a subclass adds its own after them. OnInitialized
 * runs after registration: it registers two enum codecs, resolves several singletons up front so
 * they are created at startup, and ranks three synchronization actions with the registrar. Some
 * registrations map several interfaces onto one implementation so that each of those interfaces
 * shares a single instance.
 */
using Foundation.Bcl.Virtualization;
using Foundation.Common.Serialization;
using Foundation.ServiceDiscovery;
using Prism.Ioc;
using Prism.Modularity;
using Unity;
using Vpn.Client.Infrastructure.Extensions;
using Vpn.Client.Sdk.Synchronization;
using Vpn.Client.Services.ActiveTunnelConnections;
using Vpn.Client.Services.Analytics;
using Vpn.Client.Services.ApplicationSettings;
using Vpn.Client.Services.Browser;
using Vpn.Client.Services.Connection;
using Vpn.Client.Services.NetworkAvailability;
using Vpn.Client.Services.Linking;
using Vpn.Client.Services.Power;
using Vpn.Client.Services.PrivacyPolicyUpdate;
using Vpn.Client.Services.Promotion;
using Vpn.Client.Services.Bandwidth;
using Vpn.Client.Services.Remove;
using Vpn.Client.Services.ConnectOnAppLaunch;
using Vpn.Client.Services.RunOnWindowsLaunch;
using Vpn.Client.Services.Subscription;
using Vpn.Client.Services.Subscription.Reporting;
using Vpn.Client.Services.Support;
using Vpn.Client.Services.Survey;
using Vpn.Client.Services.Tracking;
using Vpn.Client.Services.Tracking.Kochava;
using Vpn.Client.Services.Tracking.Purchase;
using Vpn.Client.Services.UnifiedAuthentication;
using Vpn.Client.Services.Update;
using Vpn.Client.Services.UpdateWall;
using Vpn.Client.Services.UserIP;
using Vpn.Client.Services.UserSettings;
using Vpn.Client.Services.VirtualLocation;
using Vpn.Client.Services.UserTraffic;
using Vpn.Client.Services.FirstRun;

namespace Vpn.Client.Services
{
    /// <summary>
    /// Concrete subclasses supply the rest of the registrations through RegisterAdditionalTypes;
    /// the shared list in RegisterTypes cannot be changed by them.
    /// </summary>
    public abstract class ServicesModule : IModule
    {
        /// <summary>
        /// Called as the last step of RegisterTypes, so every shared registration already exists
        /// when a subclass adds its own, including any for the same service types.
        /// </summary>
        public abstract void RegisterAdditionalTypes(IContainerRegistry containerRegistry);

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IAnalyticsService, AnalyticsService>();
            containerRegistry.RegisterSingleton<IApplicationSettingsService, ApplicationSettingsService>();
            containerRegistry.RegisterSingleton<IBrowserService, BrowserService>();
            containerRegistry.RegisterSingleton<ICountryNameResolver, CountryNameResolver>();
            containerRegistry.RegisterSingleton<INetworkAvailabilityChecker, NetworkAvailabilityChecker>();
            containerRegistry.RegisterSingleton<IActiveTunnelConnectionsChecker, ActiveTunnelConnectionsChecker>();
            containerRegistry.RegisterSingleton<ISubscriptionService, SubscriptionService>();
            // Maps both the public and the internal interface onto one SubscriptionService
            // instance, so callers of either see the same state; it comes after the
            // single-interface registration of ISubscriptionService above.
            containerRegistry.RegisterSingleton(
                new[] {typeof(ISubscriptionService), typeof(ISubscriptionServiceInternal)},
                typeof(SubscriptionService));
            containerRegistry.RegisterSingleton<ISupportService, SupportService>();
            containerRegistry.RegisterSingleton<IUserIPInformationService, UserIPInformationService>();
            // Same pattern as subscriptions: IUserSettingsService and IUserSettingsServiceInternal
            // resolve to one shared UserSettingsService.
            containerRegistry.RegisterSingleton(new[] {typeof(IUserSettingsService), typeof(IUserSettingsServiceInternal), },
                typeof(UserSettingsService));
            // Registered by concrete type with no interface, because OnInitialized resolves it
            // directly by that type.
            containerRegistry.RegisterSingleton<UserSettingsUpdateService>();
            containerRegistry.RegisterSingleton<IVirtualLocationService, VirtualLocationService>();
            containerRegistry.RegisterSingleton<ISurveyService, SurveyService>();
            containerRegistry.RegisterSingleton<UnifiedAuthenticationServiceController>();
            containerRegistry.RegisterSingleton<SubscriptionChangeReportingController>();
            containerRegistry.RegisterSingleton<IPowerModeService, PowerModeService>();

            // One ConnectionService instance serves as both IConnectionStateInfo and
            // IConnectionService.
            containerRegistry.RegisterSingleton(
                new[] {typeof(IConnectionStateInfo), typeof(IConnectionService)},
                typeof(ConnectionService));
            // The same decorator type is registered as IConnectionNotify and then, through
            // RegisterSingletonDecorator, against IConnectionService only; IConnectionStateInfo is
            // not passed to that call.
            containerRegistry.RegisterSingleton<IConnectionNotify, NotifyConnectionServiceDecorator>();
            containerRegistry.RegisterSingletonDecorator<IConnectionService, NotifyConnectionServiceDecorator>();

            containerRegistry.RegisterSingleton<IUpdateWallService, UpdateWallService>();
            containerRegistry.RegisterSingleton<IPromotionService, PromotionService>();
            containerRegistry.RegisterSingleton<IReconnectService, ReconnectService>();
            containerRegistry.RegisterSingleton<ConnectionStateSynchronizationAction>();

            containerRegistry.RegisterSingleton<IRemoveService, RemoveService>();

            containerRegistry.RegisterSingleton<IFirstRunService, FirstRunService>();
            containerRegistry.RegisterSingleton<IPrivacyPolicyUpdateService, PrivacyPolicyUpdateService>();

            containerRegistry.RegisterSingleton<IUserService, UserService>();
            containerRegistry.RegisterSingleton<KochavaTrackingService>();
            containerRegistry.RegisterSingleton<KochavaService>();
            containerRegistry.RegisterSingleton<IAppStartTrackingService, AppStartTrackingService>();

            containerRegistry.RegisterSingleton<ReconnectAfterUpdateService>();
            containerRegistry.RegisterSingleton<IPaymentTrackingService, PaymentTrackingService>();

            containerRegistry.RegisterSingleton<IPurchaseTrackingService, PurchaseTrackingService>();
            containerRegistry.RegisterSingleton<IRunOnWindowsLaunchService, RunOnWindowsLaunchService>();
            containerRegistry.RegisterSingleton<IRunOnWindowsLaunchSettingObserver, RunOnWindowsLaunchSettingObserver>();

            containerRegistry.RegisterSingleton<IBandwidthService, BandwidthService>();
            containerRegistry.RegisterSingleton<IBandwidthResetWatcher, BandwidthResetWatcher>();
            containerRegistry.RegisterSingleton<IDailyBandwidthService, SdkDailyBandwidthService>();

            containerRegistry.RegisterSingleton<IUserTrafficUpdateSevice, UserTrafficUpdateSevice>();
            containerRegistry.RegisterSingleton<IConnectOnAppStartService, ConnectOnAppStartService>();

            // Kept last so subclass registrations follow all shared ones.
            RegisterAdditionalTypes(containerRegistry);
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Done before any resolve in this method, so both codecs are registered by the time
            // the constructors of the services resolved below run.
            BitCodec.RegisterCodec(BitCodec.CreateEnumCodec<DeviceLinkingStatus>());
            BitCodec.RegisterCodec(BitCodec.CreateEnumCodec<BandwidthLimitState>());

            // The results are discarded; resolving here only forces each singleton to be
            // constructed at startup instead of on first use.
            containerProvider.Resolve<KochavaTrackingService>();
            containerProvider.Resolve<ReconnectAfterUpdateService>();
            containerProvider.Resolve<SubscriptionChangeReportingController>();
            // Resolved again a few lines down; as a singleton, the second resolve returns this
            // same instance.
            containerProvider.Resolve<UnifiedAuthenticationServiceController>();
            containerProvider.Resolve<UserSettingsUpdateService>();

            ConnectionStateSynchronizationAction connectionStateSynchronizationAction =
                containerProvider.Resolve<ConnectionStateSynchronizationAction>();
            // Resolved by concrete type; it is the action registered with priority 0 below.
            UserSettingsSynchronizationService userSettingsSynchronizationAction =
                containerProvider.Resolve<UserSettingsSynchronizationService>();
            UnifiedAuthenticationServiceController unifiedAuthenticationServiceController =
                containerProvider.Resolve<UnifiedAuthenticationServiceController>();

            // Register returns the registrar, which allows the chain. The numbers rank the three
            // actions, with user settings at 0, authentication at 10 and connection state at 20,
            // so changing a number changes their relative order.
            containerProvider.Resolve<IServiceSynchronizationActionRegistrar>()
                .Register(0, userSettingsSynchronizationAction)
                .Register(10,
                    unifiedAuthenticationServiceController)
                .Register(20, connectionStateSynchronizationAction);
        }
    }
}

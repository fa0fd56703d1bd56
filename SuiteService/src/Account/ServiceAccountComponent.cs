/*
 * Gathers account-related service registrations into one aggregated component. Two nested
 * components are returned first, followed by a registrar callback that maps interfaces to their
 * implementations, including the device and profile services. Several auth-session refresh
 * triggers are exposed under more than one interface, so the same type can be reached as a
 * response consumer, an expiration checker and a refresh trigger.
 */
using System.Collections.Generic;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Composition;
using Suite.Service.Account.Auth;
using Suite.Service.Account;
using Suite.Common.Web;
using Suite.Service.AuraPlatform;
using Suite.Service.AuraPlatform.Profile;
using Suite.Common;
using Foundation.Auth;
using Foundation.Tracking.Web;

namespace Suite.Service.Account;

internal sealed class ServiceAccountComponent : AggregatedComponent
{
    protected override IEnumerable<ICompositionComponent> EnumerateComponents()
    {
        yield return new ServiceAuraPlatformComponent();
        yield return new ProfileComponent();
        yield return CompositionComponent.Create(registrar =>
        {
            registrar.RegisterSingleton<ISuiteAuthSessionFactory, SuiteAuthSessionFactory>(false);
            registrar.RegisterSingleton<ISuiteAuthService, SuiteAuthService>(false);
            registrar.RegisterSingleton<ISuiteUserAliasProcessor, SuiteUserAliasProcessor>(false);

            registrar.RegisterSingleton<IProfileInfoService, ProfileInfoService>(false);
            registrar.RegisterSingleton<IDependentUserService, DependentUserService>(false);
            registrar.RegisterSingleton<IDeviceService, DeviceService>(false);
            // DeviceService reads manufacturer and model from IComputerSystem, so this
            // registration must stay alongside it.
            registrar.RegisterSingleton<IComputerSystem, ComputerSystem>(false);

            registrar.AppendToSingletonCollection<IContainerScopeService, ActiveAuthStateSynchronizer>(false);
            // RefreshAuthSessionByUnauthorizedResponseTrigger is registered three ways: as a
            // ready-made instance, as the IHttpResponseConsumer singleton and as an entry in the
            // IRefreshAuthSessionTrigger collection.
            registrar.RegisterInstance(new RefreshAuthSessionByUnauthorizedResponseTrigger());
            registrar.RegisterSingleton<IAuthTokenExpirationChecker, RefreshAuthSessionBySessionExpiredCheckTrigger>(false);
            registrar.RegisterSingleton<IHttpResponseConsumer, RefreshAuthSessionByUnauthorizedResponseTrigger>(false);

            // Three refresh triggers are appended to one collection: resume from sleep,
            // unauthorized response and session-expired check.
            registrar.AppendToSingletonCollection<IRefreshAuthSessionTrigger, RefreshAuthSessionByResumeFromSleepTrigger>(false);
            registrar.AppendToSingletonCollection<IRefreshAuthSessionTrigger, RefreshAuthSessionByUnauthorizedResponseTrigger>(false);
            registrar.AppendToSingletonCollection<IRefreshAuthSessionTrigger, RefreshAuthSessionBySessionExpiredCheckTrigger>(false);

            // One SuiteEnvironmentManager type serves both the control interface and the provider
            // interface.
            registrar.RegisterSingleton<ISuiteEnvironmentControl, ISuiteEnvironmentProvider, SuiteEnvironmentManager>(false);

        });
    }
}

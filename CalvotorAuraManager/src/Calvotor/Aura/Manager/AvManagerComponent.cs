/*
 * Registers the antivirus manager's services with a composition registrar. These cover engine and
 * on-access engine management, engine and package updating, installation providers, service-state
 * reporting, tracking and logging services, and self-protection controls. Register only declares
 * bindings, so nothing is built or started here. Two other components, AvPackageManagerComponent
 * and SystemInstallationComponent, are added to the same registrar.
 */
using Calvotor.Aura.Manager.Engine;
using Calvotor.Aura.Manager.Logging;
using Calvotor.Aura.Manager.OnAccess;
using Calvotor.Aura.Manager.SelfProtection;
using Calvotor.Aura.Manager.State;
using Calvotor.Aura.Manager.Tracking;
using Calvotor.Aura.Manager.Update;
using Calvotor.Aura.Manager.Update.EngineUpdater;
using Calvotor.Aura.Manager.Update.PackageUpdater;
using Calvotor.Abstractions;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnAccessScan;
using Calvotor.Abstractions.Update;
using Calvotor.Common;
using Calvotor.PackageManager;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Time;
using Foundation.Composition;
using Foundation.SystemInstallation;

namespace Calvotor.Aura.Manager
{
    /// <summary>
    /// Holds no state, so Register is its only behaviour.
    /// </summary>
    public sealed class AvManagerComponent : ICompositionComponent
    {
        #region ICompositionComponent

        /// <summary>
        /// Maps interfaces to implementation types and appends container-scope services. A call
        /// with two interface type arguments binds one implementation type under both, so the
        /// public interface and its internal or control interface resolve to the same registered
        /// class.
        /// </summary>
        public void Register(ICompositionRegistrar registrar)
        {
            // Throws on a null registrar before any binding is made, so a null argument leaves no
            // partial registration.
            Check.NotNull(registrar, nameof(registrar));

            // Appended as a container-scope service rather than bound to an interface, like every
            // later AppendContainerScopeService call.
            registrar.AppendContainerScopeService<ApiCallHangTrackingService>();
            registrar.RegisterSingleton<ICalendarTimeService, SystemCalendarTimeService>();
            registrar.RegisterSingleton<IEngineManager, IEngineManagerInternal, AuraEngineManager>();
            registrar.RegisterSingleton<IOnAccessEngineManager, IOnAccessEngineManagerInternal, AuraOnAccessEngineManager>();
            registrar.RegisterSingleton<IEngineConfig, AuraEngineConfig>();
            registrar.RegisterSingleton<IEngineUpdater, IEngineUpdaterControls, EngineUpdaterImpl>();
            registrar.RegisterSingleton<IEngineContractProvider, EngineContractProvider>();
            registrar.RegisterSingleton<IDriversInstallationProvider, DriversInstallationProvider>();
            registrar.RegisterSingleton<IEngineInstallationProvider, IEngineInstallationControl, EngineInstallationProvider>();
            registrar.AppendContainerScopeService<EngineInstallationStateUpdaterService>();
            registrar.RegisterSingleton<IEngineNativeVersionsProvider, EngineNativeVersionsProvider>();
            registrar.RegisterSingleton<IEngineInfoProvider, AuraEngineInfoProvider>();
            registrar.RegisterSingleton<IOnAccessGuard, OnAccessGuard>();
            registrar.RegisterSingleton<IAvLauncher, AvManager>();

            // Adds the package manager component to this registrar ahead of the Aura package
            // updater, installer and providers registered next.
            registrar.AddComponent<AvPackageManagerComponent>();
            registrar.RegisterSingleton<IAuraPackageUpdater, AuraPackageUpdater>();
            registrar.RegisterSingleton<IPackageUrlsSource, AuraPackageUrlSource>();
            registrar.RegisterSingleton<IAuraEngineUpdater, IAuraEngineUpdaterSwitch, AuraEngineUpdater>();
            registrar.RegisterSingleton<IAuraEngineUpdateMerger, AuraEngineUpdateMerger>();
            registrar.RegisterSingleton<IAuraPackageInstallationErrorManager, IAuraPackageInstallationErrorProvider, AuraPackageInstallationErrorManager>();
            // canDuplicateRegistration: true adds AuraPackageInstaller to the PackageInstaller
            // collection even when that collection already has entries.
            registrar.AppendToSingletonCollection<PackageInstaller, AuraPackageInstaller>(canDuplicateRegistration: true);
            // Registered as a decorator of IInstalledPackagesProvider rather than as a plain
            // binding, so it wraps another registration of that interface.
            registrar.RegisterSingletonDecorator<IInstalledPackagesProvider, InstalledPackagesProvider>();
            registrar.RegisterSingleton<IDriverPackageInfoProvider, DriverPackageInfoProvider>();
            registrar.RegisterSingleton<IEnginePackageInfoProvider, EnginePackageInfoProvider>();

            registrar.RegisterSingleton<IServicesStateProvider, IServicesDetailedStateProvider, ServicesStateProvider>();
            registrar.AppendContainerScopeService<LoggingService>();
            registrar.AppendContainerScopeService<EngineFreezeTrackingService>();
            // AuraEngineUpdateMerger is also bound above as the IAuraEngineUpdateMerger singleton;
            // this line appends it as a container-scope service too.
            registrar.AppendContainerScopeService<AuraEngineUpdateMerger>();

            // Supplies the settings for ApiCallHangTrackingService, which is appended at the start
            // of Register.
            registrar.RegisterSingleton<IApiCallHangTrackingServiceSettings, ApiCallHangTrackingServiceSettings>();
            registrar.AppendContainerScopeService<EngineCrashTrackingService>();
            registrar.AppendContainerScopeService<RealTimeDriverAppliedTrackingService>();

            // Adds the system installation component, followed by the self-protection enable and
            // disable controls.
            registrar.AddComponent<SystemInstallationComponent>();
            registrar.AppendContainerScopeService<SelfProtectionEnableControl>();
            registrar.AppendContainerScopeService<SelfProtectionDisableControl>();
        }

        #endregion
    }
}

/*
 * Registers the bootstrapper's services with the composition registrar: singletons behind their
 * interfaces, decorators layered on registrations for the same interface, container scope services
 * appended by concrete type, and a software detector appended to a shared collection.
 */
using Foundation.Annotations;
using Foundation.Common.Processor;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;
using Foundation.Installer.Bootstrapper.Components;
using Suite.Installer.Bootstrapper.Automaton.StateRunners;
using Suite.Installer.Bootstrapper.Presentation;
using Suite.Installer.Bootstrapper.Services.IncompatibleSoftware;

namespace Suite.Installer.Bootstrapper.Services
{
    internal sealed class ServicesComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IProductLauncher, ProductLauncher>();
            registrar.RegisterSingleton<IDiagnosticsLauncher, DiagnosticsLauncher>();

            // Registered as a decorator over an existing catalog registration rather than as a
            // plain singleton.
            registrar.RegisterSingletonDecorator<ISelectableComponentsCatalog, SuiteSelectableComponentsCatalog>();

            // Appended by concrete type rather than bound to an interface.
            registrar.AppendContainerScopeService<LaunchOnFinishService>();

            registrar.RegisterSingleton<IAnotherAntivirusInstalledChecker, AnotherAntivirusInstalledChecker>();

            registrar.RegisterSingleton<ITornetorInstallationChecker, TornetorInstallationChecker>();

            registrar.RegisterSingleton<IBrinotiaProductsInstalledChecker, BrinotiaProductsInstalledChecker>();

            registrar.AppendContainerScopeService<UpgradeComponentsPlanner>();

            registrar.AppendContainerScopeService<AvAuraUninstallComponentPlanner>();

            registrar.AppendContainerScopeService<AvAuraDriverRebootPendingService>();

            // The base URL source is registered first and the brand-dependent decorator second,
            // both for the same interface.
            registrar.RegisterSingleton<IExternalUrlsSource, ExternalUrlsSource>();
            registrar.RegisterSingletonDecorator<IExternalUrlsSource, BrandDependantExternalUrlsSource>();

            // Guards are added as decorators on the processing and initializing state runner
            // interfaces, two on each.
            registrar.RegisterSingletonDecorator<IProcessingInstallerStateRunner, InstallerServiceFreeGuard>();

            registrar.RegisterSingletonDecorator<IInitializingInstallerStateRunner, UnsupportedPlatformGuard>();

            registrar.RegisterSingletonDecorator<IInitializingInstallerStateRunner, TornetorGuard>();

            registrar.RegisterSingletonDecorator<IProcessingInstallerStateRunner, UpgradeGuard>();

            registrar.RegisterSingleton<IProcessorInfoProvider, ProcessorInfoProvider>();

            registrar.AppendContainerScopeService<PackageRollbackDetectorService>();

            registrar.AppendContainerScopeService<BundeLocationCatalogDetectorService>();

            // Adds the related bundle handler that reports same-version, downgrade and
            // pending-reboot errors.
            registrar.AppendContainerScopeService<RelatedBundleDetector>();

            registrar.RegisterSingleton<Foundation.Common.Products.IInstalledProductsProvider, Foundation.Common.Products.InstalledProductsProvider>();

            registrar.RegisterSingleton<IIncompatibleSoftwareChecker, IncompatibleSoftwareChecker>();

            // Appended to the ISoftwareDetector collection rather than replacing it.
            registrar.AppendToSingletonCollection<ISoftwareDetector, DravofenDetector>();

            registrar.AppendContainerScopeService<Diagnostics.BundleStateTrace>();
        }
    }
}

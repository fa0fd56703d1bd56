/*
 * Registers the installer's bootstrapper services with the composition container: the icon-cache
 * refresh as a container-scope service, three singletons, and two guards that decorate the
 * initializing state runner.
 */
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Automaton;
using Foundation.Installer.Bootstrapper.Automaton.StateRunners;

namespace Foundation.Installer.Bootstrapper.Services
{
    /// <summary>
    /// Composition component for certain services.
    /// </summary>
    public sealed class ServicesComponent : ICompositionComponent
    {
        /// <summary>
        /// Registers certain services.
        /// </summary>
        /// <param name="registrar">Registrar.</param>
        public void Register(ICompositionRegistrar registrar)
        {
            registrar.NotNull("registrar");

            registrar.AppendContainerScopeService<RefreshIconCacheService>();

            registrar.RegisterSingleton<IBundleProperties, BundleProperties>();
            registrar.RegisterSingleton<IPendingRebootProvider, PendingRebootService>();
            registrar.RegisterSingleton<ISingleInstanceScope, SingleInstanceScope>();

            // Each guard takes the runner it decorates through its constructor and may return
            // without calling it, so a failed check stops the initializing stage. The nesting
            // order of the guards is left to the registrar.
            registrar.RegisterSingletonDecorator<IInitializingInstallerStateRunner, PendingRebootGuard>();
            registrar.RegisterSingletonDecorator<IInitializingInstallerStateRunner, SingleInstanceGuard>();
        }
    }
}

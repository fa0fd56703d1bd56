/*
 * Adds update handling to the host: first the shared update component, then a delegate that
 * registers the notifier and installation info. It also registers the runner guards and trigger
 * with their plugin catalogs, and the guard that ties automatic updates to the user setting.
 */
namespace Suite.Service.Updates
{
    using System.Collections.Generic;
    using Foundation.Composition;
    using Foundation.Composition.Extensibility;
    using Foundation.Update;
    using Foundation.Update.Runner;

    internal sealed class ApplicationUpdatesComponent : AggregatedComponent
    {
        #region ICompositionComponent members
        protected override IEnumerable<ICompositionComponent> EnumerateComponents()
        {
            yield return new Foundation.Update.UpdateComponent();

            yield return Foundation.Composition.CompositionComponent.Create(registrar =>
            {
                registrar.RegisterSingleton<IUpdateNotificator, UpdateNotifier>();
                registrar.RegisterSingleton<IInstallationInfo, InstallationInfo>();

                // Both runner guards go into one collection instead of replacing each other, so
                // the collection holds both.
                registrar.AppendToSingletonCollection<IUpdateRunnerGuard, UpdateRunnerGuard>();
                registrar.AppendToSingletonCollection<IUpdateRunnerGuard, InstallationUpdateRunnerGuard>();
                registrar.AppendToSingletonCollection<IUpdateRunnerTrigger, UpdateRunnerTrigger>();

                // Catalogs are registered for guard and trigger types only.
                registrar.RegisterPluginCatalog<IUpdateRunnerGuard>();
                registrar.RegisterPluginCatalog<IUpdateRunnerTrigger>();

                // Auto-update permission follows the application update setting through this
                // guard.
                registrar.AppendToSingletonCollection<IAutoUpdateGuard, ApplicationAutoUpdateSettingGuard>();
            });
        }
        #endregion
    }
}

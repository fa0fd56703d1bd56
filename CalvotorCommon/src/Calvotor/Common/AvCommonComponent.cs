/*
 * Registers the module's services with the composition registrar as singletons: system services
 * for calendar time and the file system, the installation config and locations provider, and the
 * security center service state provider. In DEBUG builds only, a decorator is then layered over
 * the locations provider.
 */
using System.Diagnostics;
using System.IO.Abstractions;
using Calvotor.Common.Config;
using Foundation.Annotations;
using Foundation.Common.SecurityCenter;
using Foundation.Common.Time;
using Foundation.Composition;

namespace Calvotor.Common
{
    /// <summary>
    ///     A <see cref="ICompositionComponent" /> for the Av.Common module.
    /// </summary>
    public sealed class AvCommonComponent : ICompositionComponent
    {
        /// <inheritdoc />
        public void Register([NotNull] ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // System services.
            registrar.RegisterSingleton<ICalendarTimeService, SystemCalendarTimeService>();
            registrar.RegisterSingleton<IFileSystem, FileSystem>();

            // Configs and providers.
            registrar.RegisterSingleton<IInstallationConfig, InstallationConfig>();
            registrar.RegisterSingleton<ILocationsProvider, LocationsProvider>();

            // Services.
            registrar.RegisterSingleton<IWscServiceStateProvider, WscServiceStateProvider>();
            // Because the target method is marked Conditional("DEBUG"), the compiler drops this
            // call in builds without the DEBUG symbol, so release builds keep the undecorated
            // ILocationsProvider.
            RegisterDebugOnlyServices(registrar);
        }

        [Conditional("DEBUG")]
        private static void RegisterDebugOnlyServices([NotNull] ICompositionRegistrar registrar)
        {
            registrar.RegisterSingletonDecorator<ILocationsProvider, DebugLocationsProviderDecorator>();
        }
    }
}

/*
 * Registers the four settings services with the composition registrar as singletons, so each
 * interface resolves to one shared instance; Register throws on a null registrar before
 * registering anything.
 */
using Foundation.Annotations;
using Foundation.Composition;

namespace Suite.Service.Settings
{
    /// <summary>
    /// Exports settings services.
    /// </summary>
    [ComponentExport(typeof(SettingsComponent))]
    internal sealed class SettingsComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // ClientSettingsService's constructor takes the IClientScopeStorageCatalog registered
            // on this line.
            registrar.RegisterSingleton<IClientScopeStorageCatalog, ClientScopeStorageCatalog>(false);
            registrar.RegisterSingleton<IFirstRunStateService, FirstRunStateService>(false);
            registrar.RegisterSingleton<IClientSettingsService, ClientSettingsService>(false);
            registrar.RegisterSingleton<IApplicationUpdateSettings, ApplicationUpdateSettings>(false);
        }
    }
}

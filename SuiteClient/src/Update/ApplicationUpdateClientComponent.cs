/*
 * Registers the update wall service and the application update model as singletons, so each one
 * resolves to a single shared instance in the container.
 */
using Foundation.Composition;
using Foundation.Annotations;

namespace Suite.Client.Update
{
    internal sealed class ApplicationUpdateClientComponent : ICompositionComponent
    {
        public void Register (ICompositionRegistrar registrar)
        {
            Check.NotNull (registrar, nameof (registrar));

            registrar.RegisterSingleton<IUpdateWallService, UpdateWallService> ();
            registrar.RegisterSingleton<IApplicationUpdate, ApplicationUpdate> ();
        }
    }
}

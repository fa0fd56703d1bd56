using Foundation.Annotations;
using Foundation.Composition;

namespace Foundation.Installer.Common
{
    public sealed class RegistryComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // One catalog instance is shared, so every consumer uses the same product key path.
            registrar.RegisterSingleton<IRegistryKeyCatalog, RegistryKeyCatalog>();
        }
    }
}

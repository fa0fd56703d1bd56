/*
 * Registers the bundle metadata implementation as the single shared instance behind
 * IBootstrapperApplicationMetadata in the composition registrar.
 */
using Foundation.Annotations;
using Foundation.Composition;

namespace Foundation.Installer.Bootstrapper.Metadata;

internal sealed class BootstrapperApplicationDataComponent : ICompositionComponent
{
    public void Register(ICompositionRegistrar registrar)
    {
        Check.NotNull(registrar, nameof(registrar));

        registrar.RegisterSingleton<IBootstrapperApplicationMetadata, Internal.BootstrapperApplicationMetadata>(false);
    }
}

using Foundation.Annotations;
using Foundation.Composition;
using Calvotor.Aura.Common.Services;

namespace Calvotor.Aura.Common
{
    /// <summary>
    /// Registers the services shared by the programs that work with the Aura engine.
    /// </summary>
    public sealed class AvAuraCommonComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IEngineInstallationPathProvider, EngineInstallationPathProvider>();
        }
    }
}

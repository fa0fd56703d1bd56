/*
 * Registers PlatformResolver as the singleton IPlatformResolver in the composition registrar.
 */
using Foundation.Composition;

namespace Foundation.Sdk.Process
{
    public class PlatformComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            registrar.RegisterSingleton<IPlatformResolver, PlatformResolver>();
        }
    }
}

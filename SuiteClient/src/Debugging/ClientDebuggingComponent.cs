/*
 * Registers the quirks-info and debug-info services with the composition registrar as singletons,
 * after checking the registrar is not null.
 */
using Foundation.Annotations;
using Foundation.Composition;

namespace Suite.Client.Debugging;

internal sealed class ClientDebuggingComponent : ICompositionComponent
{
    public void Register(ICompositionRegistrar registrar)
    {
        Check.NotNull(registrar);

        registrar.RegisterSingleton<IQuirksInfoService, QuirksInfoService>();
        registrar.RegisterSingleton<IDebugInfoService, DebugInfoService>();
    }
}

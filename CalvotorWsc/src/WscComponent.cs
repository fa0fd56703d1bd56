using Calvotor.Aura.Wsc.Agent;
using Foundation.Annotations;
using Foundation.Composition;

namespace Calvotor.Wsc;

/// <summary>
/// Registers the product's Windows Security Center integration: the product manager that keeps the
/// reported state, its options and product info, and the agent that talks to the Security Center.
/// </summary>
public sealed class WscComponent : ICompositionComponent
{
    public void Register(ICompositionRegistrar registrar)
    {
        Check.NotNull(registrar, nameof(registrar));

        registrar.RegisterSingleton(
            new[]
            {
                typeof(IWscProductExpirationControl), typeof(IWscProductStatusControl), typeof(IWscProductScanSubstatusControl),
                typeof(IWscProductSettingsSubstatusControl), typeof(IWscProductProtectionUpdateSubstatusControl), typeof(IWscIntegrationStateProvider)
            },
            typeof(WscProductManager));
        registrar.RegisterSingleton<IWscIntegrationOptions, WscIntegrationOptions>();
        registrar.RegisterSingleton<IWscProductInfoProvider, WscProductInfoProvider>();
        registrar.AddComponent<WscAgentComponent>();
    }
}

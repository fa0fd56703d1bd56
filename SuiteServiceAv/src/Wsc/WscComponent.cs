/*
 * Registers the five Wsc status and substatus services with the composition registrar, each as a
 * container-scope service, so the container can create them together.
 */
namespace Suite.Service.Av.Wsc;

using Foundation.Composition;

internal class WscComponent : ICompositionComponent
{
    public void Register(ICompositionRegistrar registrar)
    {
        registrar.AppendContainerScopeService<WscStatusService>();
        registrar.AppendContainerScopeService<WscUpToDateService>();
        registrar.AppendContainerScopeService<WscScanSubstatusService>();
        registrar.AppendContainerScopeService<WscSettingsSubstatusService>();
        registrar.AppendContainerScopeService<WscProtectionUpdateSubstatusService>();
    }
}

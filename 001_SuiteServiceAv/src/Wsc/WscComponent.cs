namespace Suite.Service.Av.Wsc;

using Foundation.Composition;

/// <summary>
/// Registers the status, up-to-date and three substatus services in the container scope.
/// </summary>
internal class WscComponent : ICompositionComponent
{
    public void Register(ICompositionRegistrar registrar)
    {
        // Each registration result is discarded; only the side effect on the registrar matters
        // here.
        _ = registrar.AppendContainerScopeService<WscStatusService>();
        _ = registrar.AppendContainerScopeService<WscUpToDateService>();
        _ = registrar.AppendContainerScopeService<WscScanSubstatusService>();
        _ = registrar.AppendContainerScopeService<WscSettingsSubstatusService>();
        _ = registrar.AppendContainerScopeService<WscProtectionUpdateSubstatusService>();
    }
}

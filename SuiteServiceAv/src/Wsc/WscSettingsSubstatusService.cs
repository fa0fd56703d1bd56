/*
 * On initialization, sets the product's settings substatus to NoAction once; the service keeps no
 * other state and never reacts to later changes.
 */
namespace Suite.Service.Av.Wsc;

using global::Calvotor.Wsc;
using Foundation.Annotations;
using Foundation.Composition;

internal class WscSettingsSubstatusService : IContainerScopeService
{
    private readonly IWscProductSettingsSubstatusControl substatusControl;

    public WscSettingsSubstatusService(IWscProductSettingsSubstatusControl substatusControl)
    {
        Check.NotNull(substatusControl, nameof(substatusControl));

        this.substatusControl = substatusControl;
    }

    public void Initialize() => this.FixSubstatus();

    /// <summary>
    /// Always the same value, whatever the product's actual settings are.
    /// </summary>
    private void FixSubstatus() => this.substatusControl.SetSettingsSubstatus(ProductSubstatus.NoAction);
}

/*
 * On initialization, sets the product's protection-update substatus to NoAction once; the service
 * keeps no other state and never reacts to later changes.
 */
namespace Suite.Service.Av.Wsc;

using global::Calvotor.Wsc;
using Foundation.Annotations;
using Foundation.Composition;

internal class WscProtectionUpdateSubstatusService : IContainerScopeService
{
    private readonly IWscProductProtectionUpdateSubstatusControl substatusControl;

    public WscProtectionUpdateSubstatusService(IWscProductProtectionUpdateSubstatusControl substatusControl)
    {
        Check.NotNull(substatusControl, nameof(substatusControl));

        this.substatusControl = substatusControl;
    }

    public void Initialize() => this.FixSubstatus();

    /// <summary>
    /// Always the same value, whatever the product's actual update state is.
    /// </summary>
    private void FixSubstatus() => this.substatusControl.SetProtectionUpdateSubstatus(ProductSubstatus.NoAction);
}

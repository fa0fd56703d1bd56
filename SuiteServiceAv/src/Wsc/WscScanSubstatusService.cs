/*
 * On initialization, sets the product's scan substatus to NoAction once; the service keeps no
 * other state and never reacts to later changes.
 */
namespace Suite.Service.Av.Wsc;

using global::Calvotor.Wsc;
using Foundation.Annotations;
using Foundation.Composition;

internal class WscScanSubstatusService : IContainerScopeService
{
    private readonly IWscProductScanSubstatusControl substatusControl;

    public WscScanSubstatusService(IWscProductScanSubstatusControl substatusControl)
    {
        Check.NotNull(substatusControl, nameof(substatusControl));

        this.substatusControl = substatusControl;
    }

    public void Initialize() => this.FixSubstatus();

    /// <summary>
    /// Always the same value, whatever the product's actual scan state is.
    /// </summary>
    private void FixSubstatus() => this.substatusControl.SetScanSubstatus(ProductSubstatus.NoAction);
}

/*
 * Declares a single setter through which an on-demand scan's AvOnDemandScanState is changed.
 */
using Calvotor.Abstractions.OnDemandScan;

namespace Calvotor.Scanner.OnDemandScan;

interface IOnDemandScanStateControls
{
    void SetState(AvOnDemandScanState state);
}

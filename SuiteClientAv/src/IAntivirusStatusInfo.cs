/*
 * Exposes the engine state and the on-demand scan state, with change notification through
 * INotifyPropertyChanged.
 */
using System.ComponentModel;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnDemandScan;

namespace Suite.Client.Av
{
    public interface IAntivirusStatusInfo : INotifyPropertyChanged
    {
        EngineState EngineState { get; }

        AvOnDemandScanState ScanState { get; }
    }
}

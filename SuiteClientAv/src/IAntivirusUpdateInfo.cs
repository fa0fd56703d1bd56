/*
 * Exposes the engine update state and its progress percentage, with INotifyPropertyChanged change
 * notification.
 */
using System.ComponentModel;
using Calvotor.Abstractions.Update;
using Foundation.Common;

namespace Suite.Client.Av
{
    public interface IAntivirusUpdateInfo : INotifyPropertyChanged
    {
        EngineUpdateState UpdateState { get; }

        Percentage UpdateProgress { get; }
    }
}

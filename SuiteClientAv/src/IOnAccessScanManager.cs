/*
 * Reports the on-access scanner's availability, disable reason, engine, scan and setting states,
 * and pause and resume timing, with change notification; callers pause it for a given duration or
 * turn it back on through the two async methods.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnAccessScan;

namespace Suite.Client.Av
{
    public interface IOnAccessScanManager : INotifyPropertyChanged
    {
        bool CanBeEnabled { get; }

        AvOnAccessDisabledReason DisabledReason { get; }

        OnAccessEngineState EngineState { get; }

        AvOnAccessScanState ScanState { get; }

        AvOnAccessScanSettingState ScanSettingState { get; }

        TimeSpan? ResumeTime { get; }

        DateTimeOffset? ScheduledPausedTime { get; }

        DateTimeOffset? ScheduledResumeTime { get; }

        Task DisableForAsync(TimeSpan duration);
        
        Task EnableAsync();
    }
}

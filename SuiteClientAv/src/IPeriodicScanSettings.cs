/*
 * Holds a settable on/off flag and schedule rule for periodic full scans, with change
 * notification.
 */
using System.ComponentModel;
using Suite.Common.Av;
using Suite.Common.Scheduling;

namespace Suite.Client.Av
{
    public interface IPeriodicScanSettings : INotifyPropertyChanged
    {
        bool IsFullScanScheduled { get; set; }

        ScheduleRule FullScanSchedule { get; set; }
    }
}

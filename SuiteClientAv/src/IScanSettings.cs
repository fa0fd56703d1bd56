/*
 * Holds user scan settings with change notification: the manual scan type, a separate scheduled
 * scan with its time mode and timing fields, after-scan actions such as shutdown or log-off, and
 * three observable location lists.
 */
using System;
using System.ComponentModel;
using Foundation.Common.Collections;
using Suite.Common.Av;
using System.Collections.Generic;


namespace Suite.Client.Av
{
    public interface IScanSettings : INotifyPropertyChanged
    {
        OnDemandScanType ScanType { get; set; }


        OnDemandScanType ScheduleScanType { get; set; }

        DateTime ScheduleDailyTime { get; set; }

        DateTime ScheduleWeeklyHourTime { get; set; }

        int ScheduleWeeklyTime { get; set; }

        int ScheduleHourlyTime { get; set; }

        int ScheduleMinuteTime { get; set; }

        bool ScheduleSignOut { get; set; }

        bool ScheduleLogOnly { get; set; }

        bool ScheduleClean { get; set; }

        bool IsScheduled { get; set; }

        bool ShutdownAfterScan { get; set; }

        bool ShutdownAfterScheduleScan { get; set; }

        ScanTime ScheduleTimeMode { get; set; }

        bool LogOffAfterScan { get; set; }

        /// <summary>
        /// The three location lists have no setters: custom locations change one at a time through
        /// AddCustomScanLocation and RemoveCustomScanLocation, while full and schedule locations
        /// are replaced as a whole by their Set methods.
        /// </summary>
        IObservableReadOnlyCollection<string> CustomScanLocations { get; }

        IObservableReadOnlyCollection<string> FullScanLocations { get; }

        IObservableReadOnlyCollection<string> ScheduleScanLocations { get; }

        void AddCustomScanLocation(string location);

        void RemoveCustomScanLocation(string location);

        void SetFullScanLocations(ICollection<string> locations);

        void SetScheduleScanLocations(ICollection<string> locations);

    }
}

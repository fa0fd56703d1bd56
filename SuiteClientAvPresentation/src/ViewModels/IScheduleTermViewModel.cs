/*
 * One schedule choice with a display title, a tracking key, a duration, its ScheduleRule and a
 * recommended flag; all are read-only.
 */
using System;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Suite.Common.Scheduling;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IScheduleTermViewModel : IViewModel
    {
        string Title { get; }

        TrackingKey Key { get; }

        TimeSpan Duration { get; }

        ScheduleRule Rule { get; }

        bool IsRecommended { get; }
    }
}

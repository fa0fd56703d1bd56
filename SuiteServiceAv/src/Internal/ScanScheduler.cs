/*
 * Schedules on-demand scans by packing their settings into ScanScheduleItem records and passing
 * them to the base scheduler. The base keeps these items in a valuable from the data container
 * under the Av schedule key. GetSchedule narrows the base schedule to one scan type, and
 * GetScanActionMetadata supplies the reason the base attaches to an item's scan.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Extensions;
using Suite.Common.Av;
using Suite.Common.Scheduling;
using Suite.Service.Account.Auth;
using Suite.Service.Scheduling;

namespace Suite.Service.Av.Internal;

internal sealed class ScanScheduler : ScanSchedulerBase<ScanScheduleItem>, IScanScheduler
{
    public ScanScheduler(
        ICalendarScheduler calendarScheduler,
        IEngineManager engineManager,
        IScanControls scanControls,
        IOnDemandScanStateProvider onDemandScanStateProvider,
        ISuiteAuthService authService,
        IDataContainer dataContainer)
        : base(calendarScheduler, engineManager, scanControls, onDemandScanStateProvider, authService, CreateValuable(dataContainer))
    {
    }

    /// <summary>
    /// Static because it runs inside the base constructor call; the empty-array default means no
    /// stored schedule yields no items.
    /// </summary>
    private static Valuable<ScanScheduleItem[]> CreateValuable(IDataContainer container)
    {
        Check.NotNull(container);
        
        return container.CreateValuable(Includes.Av.DataContainers.Schedule, Array.Empty<ScanScheduleItem>());
    }

    public IScheduledOperation Schedule(
		OnDemandScanType scanType,
		IReadOnlyCollection<string> paths,
		Reason reason,
		ScheduleRule rule)
    {

        // scanType is not checked because it is an enum value type and cannot be null.
        Check.NotNull(paths);
        Check.NotNull(reason);
        Check.NotNull(rule);

        Logger.Trace(CultureInfo.InvariantCulture, "Scheduling scan type {0} with {1}", scanType, rule);

        var scheduledScanItem = new ScanScheduleItem
                                {
                                    Rule = rule,
                                    ScanType = scanType,
                                    ScanPaths = paths.ToArray(paths.Count),
                                    Reason = reason
                                };


        // The base Schedule registers the item and returns its operation handle.
        return Schedule(scheduledScanItem);
    }

    public IReadOnlyCollection<IScheduledOperation> GetSchedule(OnDemandScanType scanType)
    {
        // Matches on each stored item's ScanType, so, for example, asking for one type omits items
        // of every other type.
        return base.GetSchedule(item => item.ScanScheduleItem.ScanType == scanType);
    }

    protected override ScanActionMetadata GetScanActionMetadata(ScanScheduleItem scheduleItem)
    {
        // An empty reason falls back to AntivirusReason.Schedule; for example, an item created
        // without a Reason, or deserialized without one, reports Schedule, while an item given a
        // reason keeps it.
        return new ScanActionMetadata(
            scheduleItem.Reason != Reason.Empty ? scheduleItem.Reason : AntivirusReason.Schedule);
    }
}

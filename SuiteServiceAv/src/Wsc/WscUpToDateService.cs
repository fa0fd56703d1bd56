/*
 * Reports whether the engine is up to date: it counts as up to date while its last update is at
 * most seven days old. The check runs on Initialize, on every engine info change and on an hourly
 * timer, and every check sends the result even if it did not change.
 */
namespace Suite.Service.Av.Wsc;

using System;
using System.Threading;
using global::Calvotor.Abstractions.Engine;
using global::Calvotor.Abstractions.OnAccessScan;
using global::Calvotor.Wsc;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Common.Time;
using Foundation.Composition;

internal class WscUpToDateService : IContainerScopeService, IDisposable
{
    /// <summary>
    /// Example: updated at noon on day 0 means up to date until noon on day 7.
    /// </summary>
    private static readonly TimeSpan UpdateDurationBeforeOutdated = TimeSpan.FromDays(7);
    private static readonly TimeSpan CheckInterval = TimeSpan.FromHours(1);

    private readonly IWscProductStatusControl wscProductStatusControl;
    private readonly IEngineInfoProvider engineInfoProvider;
    private readonly ICalendarTimeService calendarTimeService;
    private readonly Timer checkTimer;

    public WscUpToDateService(
        IWscProductStatusControl wscProductStatusControl,
        IEngineInfoProvider engineInfoProvider,
        ICalendarTimeService calendarTimeService)
    {
        Check.NotNull(wscProductStatusControl, nameof(wscProductStatusControl));
        Check.NotNull(engineInfoProvider, nameof(engineInfoProvider));
        Check.NotNull(calendarTimeService, nameof(calendarTimeService));

        this.wscProductStatusControl = wscProductStatusControl;
        this.engineInfoProvider = engineInfoProvider;
        this.calendarTimeService = calendarTimeService;

        // Made without a schedule; Initialize starts it, so no tick can come before the first
        // check.
        this.checkTimer = new Timer(this.CheckTimer_OnElapse);
    }

    public void Initialize()
    {
        this.engineInfoProvider.EngineInfoChanged += this.EngineInfoProvider_OnEngineInfoChanged;

        this.SetUpToDate();
        // First tick one hour after Initialize, then hourly, so an engine goes stale even if no
        // event arrives.
        this.checkTimer.Change(CheckInterval, CheckInterval);
    }

    public void Dispose()
    {
        this.engineInfoProvider.EngineInfoChanged -= this.EngineInfoProvider_OnEngineInfoChanged;
        // The event is removed first, so only the timer could still call SetUpToDate while it
        // shuts down.
        this.checkTimer.DisposeAndWait();
    }

    private void EngineInfoProvider_OnEngineInfoChanged(object? sender, EventArgs e) => this.SetUpToDate();

#pragma warning disable IDE0060

    private void EngineInfoProvider_OnState(object? sender, ValueChangedEventArgs<OnAccessEngineState> e) => this.SetUpToDate();

#pragma warning restore IDE0060

    private void CheckTimer_OnElapse(object? state) => this.SetUpToDate();

    private void SetUpToDate()
    {
        var upToDateUntil = this.engineInfoProvider.EngineInfo.UpdatedAt + UpdateDurationBeforeOutdated;
        var now = this.calendarTimeService.GetCurrent();

        // The comparison uses >=, so the exact boundary instant still counts as up to date.
        var value = upToDateUntil >= now;

        this.wscProductStatusControl.SetUpToDate(value);
    }
}

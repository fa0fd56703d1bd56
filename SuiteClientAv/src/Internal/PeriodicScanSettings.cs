/*
 * Keeps the client's full-scan schedule in step with the service. Changing either property sends a
 * ScheduleScanCommand from a background task and then saves the schedule to a persisted fallback
 * value. After Initialize registers UpdateValuesAsync, each refresh queries the service and
 * overwrites both fields directly, raising change notifications without sending a command back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Common.Data.Persistence;
using Foundation.Rpc.Client;
using NLog;
using Suite.Client.Av.Communication;
using Suite.Client.Communication;
using Suite.Common.Av;
using Suite.Common.Av.Communication.Commands;
using Suite.Common.Av.Communication.Queries;
using Suite.Common.Scheduling;

namespace Suite.Client.Av.Internal
{
    internal sealed class PeriodicScanSettings : NotifyPropertyChanged, IPeriodicScanSettings, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IServiceManagement ServiceManagement;
        private readonly ICommunicationInvalidatedActions CommunicationInvalidatedActions;
        private readonly Valuable<ScheduleRule> DefaultScanSchedule;
        private readonly DisposableBag Disposables = new DisposableBag(1);

        private ScheduleRule _fullScanSchedule = ScheduleRule.Never;
        private bool _isFullScanScheduled;

        public PeriodicScanSettings(IServiceManagement serviceManagement, ICommunicationInvalidatedActions communicationInvalidatedActions, IDataContainer dataContainer)
        {
            Check.NotNull(serviceManagement, nameof(serviceManagement));
            Check.NotNull(communicationInvalidatedActions, nameof(communicationInvalidatedActions));
            Check.NotNull(dataContainer, nameof(dataContainer));
            ServiceManagement = serviceManagement;
            CommunicationInvalidatedActions = communicationInvalidatedActions;
            // Persisted fallback under the key "SettingScanSchedule". Its default is a daily
            // recurrence at 12:00, built with the local base UTC offset, so daylight saving is not
            // taken into account.
            DefaultScanSchedule = dataContainer.CreateDataContractValuable(
                "SettingScanSchedule", ScheduleRule.Recurrent(
                    new DateTimeOffset(new DateTime(2000, 1, 1, 12, 0, 0), TimeZoneInfo.Local.BaseUtcOffset), 
                    TimeSpan.FromDays(1)));
        }

        public bool IsFullScanScheduled
        {
            get => _isFullScanScheduled;
            set
            {
                if (SetProperty(ref _isFullScanScheduled, value))
                {
                    // Runs only when SetProperty reports a change, so assigning the current value
                    // sends nothing. The task is not awaited, so its exceptions are not observed
                    // here.
                    _ = Task.Run(UpdateFullScanScheduleAsync);
                }
            }
        }

        public ScheduleRule FullScanSchedule
        {
            get => _fullScanSchedule;
            set
            {
                if (SetProperty(ref _fullScanSchedule, value))
                {
                    _ = Task.Run(UpdateFullScanScheduleAsync);
                }
            }
        }

        public void Initialize()
        {
            // The returned registration is held in the bag, so Dispose removes it.
            Disposables.Add(CommunicationInvalidatedActions.RegisterAvAction(UpdateValuesAsync));
        }

        public void Dispose()
        {
            Disposables.Dispose();
        }

        private async Task UpdateFullScanScheduleAsync()
        {
            // Clearing the flag sends ScheduleRule.Never, but FullScanSchedule itself is kept and
            // is sent again when the flag is set back to true.
            var scheduleRule = IsFullScanScheduled ? FullScanSchedule : ScheduleRule.Never;
            await ServiceManagement.ExecuteAsync(new ScheduleScanCommand(OnDemandScanType.Full, scheduleRule, Array.Empty<string>(), AntivirusReason.Schedule)).ConfigureAwait(false);
            // Saved only after the command completes; if ExecuteAsync throws, the fallback keeps
            // its previous value.
            DefaultScanSchedule.Value = FullScanSchedule;
        }

        #region Async

        private async Task UpdateValuesAsync()
        {
            var query = new ScanScheduleQuery(OnDemandScanType.Full);
            var response = await ServiceManagement.RequestAsync<ScanScheduleResponse>(query).ConfigureAwait(false);
            Logger.Trace(string.Join("; ", response.Schedule));
            var scheduleRules = response.Schedule.Where(rule => rule.IsRecurrent()).ToArray();

            // With one once-only rule and two recurrent rules, the first recurrent rule is kept
            // and the flag becomes true. With no recurrent rules, the fallback is used and the
            // flag becomes false. Writing the fields directly bypasses the setters, so no command
            // is sent.
            _fullScanSchedule = scheduleRules.FirstOrDefault() ?? DefaultScanSchedule.Value;
            _isFullScanScheduled = scheduleRules.Any();
            RaisePropertyChanged(nameof(IsFullScanScheduled));
            RaisePropertyChanged(nameof(FullScanSchedule));
        }

        #endregion
    }
}

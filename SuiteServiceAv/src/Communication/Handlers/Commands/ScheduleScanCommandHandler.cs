/*
 * Handles a scan-scheduling command by taking one of two paths. Full and Quick scans whose rule is
 * recurrent or Never are stored in the periodic scan settings, replacing the saved paths and that
 * scan type's schedule. Any other request whose rule is not Never is passed to the scan scheduler.
 */
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Rpc.Server;
using Suite.Common.Av;
using Suite.Common.Av.Communication.Commands;
using Suite.Common.Scheduling;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class ScheduleScanCommandHandler : CommandHandler<ScheduleScanCommand>
    {
        private readonly IScanScheduler _scanScheduler;
        private readonly IPeriodicScanSettings _periodicScanSettings;

        public ScheduleScanCommandHandler(IScanScheduler scanScheduler, IPeriodicScanSettings periodicScanSettings)
        {
            Check.NotNull(scanScheduler, nameof(scanScheduler));
            Check.NotNull(periodicScanSettings, nameof(periodicScanSettings));

            _scanScheduler = scanScheduler;
            _periodicScanSettings = periodicScanSettings;
        }

        protected override Task HandleAsync(ScheduleScanCommand command, ICallerIdentity callerIdentity)
        {
            // Never counts as a schedule here. A Full command with rule Never therefore sets
            // FullScanSchedule to Never instead of being dropped.
            if (command.ScanType == OnDemandScanType.Full && (command.Rule.IsRecurrent() || command.Rule == ScheduleRule.Never))
            {
                // Both periodic branches write the same Paths property. Saving a quick schedule
                // replaces the paths saved with a full one, and the reverse.
                _periodicScanSettings.Paths = command.ScanPaths.ToArray(command.ScanPaths.Count);
                _periodicScanSettings.FullScanSchedule = command.Rule;
            }
            else if (command.ScanType == OnDemandScanType.Quick && (command.Rule.IsRecurrent() || command.Rule == ScheduleRule.Never))
            {
                _periodicScanSettings.Paths = command.ScanPaths.ToArray(command.ScanPaths.Count);
                _periodicScanSettings.QuickScanSchedule = command.Rule;
            }
            else if (command.Rule != ScheduleRule.Never)
            {
                _scanScheduler.Schedule(command.ScanType, command.ScanPaths.ToArray(command.ScanPaths.Count), command.Reason, command.Rule);
            }

            return Task.CompletedTask;
        }
    }
}

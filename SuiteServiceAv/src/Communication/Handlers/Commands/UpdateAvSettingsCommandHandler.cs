/*
 * Handles an AV settings update by copying four after-scan flags from the command onto the
 * settings service, one property at a time.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Av.Settings;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class UpdateAvSettingsCommandHandler : CommandHandler<UpdateAvSettingsCommand>
    {
        private readonly IAvSettingsService _avSettingsService;

        public UpdateAvSettingsCommandHandler(IAvSettingsService avSettingsService)
        {
            Check.NotNull(avSettingsService, nameof(avSettingsService));

            _avSettingsService = avSettingsService;
        }

        protected override Task HandleAsync(UpdateAvSettingsCommand command, ICallerIdentity callerIdentity)
        {
            // Every flag is overwritten on each command. A client that wants to change one flag
            // must also send the current values of the other three, or those are reset to whatever
            // the command carries.
            _avSettingsService.ShutdownAfterScan = command.ShutdownAfterScan;
            _avSettingsService.LogOffAfterScan = command.LogOffAfterScan;
            _avSettingsService.ShutdownAfterScheduleScan = command.ShutdownAfterScheduleScan;
            _avSettingsService.CleanThreatsAfterScan = command.CleanThreatsAfterScan;

            return Task.CompletedTask;
        }
    }
}

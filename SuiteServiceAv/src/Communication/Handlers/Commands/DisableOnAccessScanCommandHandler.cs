/*
 * Turns off on-access scanning for the span the command gives, by passing command.Duration to
 * DisableForAsync.
 */
using System.Threading.Tasks;
using Calvotor.Abstractions.OnAccessScan;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
	internal sealed class DisableOnAccessScanCommandHandler : CommandHandler<DisableOnAccessScanCommand>
	{
		private readonly IOnAccessScanSettingControls _onAccessScanSettingControls;

		public DisableOnAccessScanCommandHandler(IOnAccessScanSettingControls onAccessScanSettingControls)
		{
			Check.NotNull(onAccessScanSettingControls, nameof(onAccessScanSettingControls));
			_onAccessScanSettingControls = onAccessScanSettingControls;
		}

		protected override Task HandleAsync(DisableOnAccessScanCommand command, ICallerIdentity callerIdentity)
		{
			// The settings task is returned without an await, so the RPC caller completes only
			// when DisableForAsync does and receives its failure if it faults.
			return _onAccessScanSettingControls.DisableForAsync(command.Duration);
		}
	}
}

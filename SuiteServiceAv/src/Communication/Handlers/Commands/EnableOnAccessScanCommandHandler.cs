/*
 * Re-enables on-access scanning through the injected setting controls. The handler reads nothing
 * from the command.
 */
using System.Threading.Tasks;
using Calvotor.Abstractions.OnAccessScan;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
	internal sealed class EnableOnAccessScanCommandHandler : CommandHandler<EnableOnAccessScanCommand>
	{
		private readonly IOnAccessScanSettingControls _onAccessScanSettingControls;

		public EnableOnAccessScanCommandHandler(IOnAccessScanSettingControls onAccessScanSettingControls)
		{
			Check.NotNull(onAccessScanSettingControls, nameof(onAccessScanSettingControls));
			_onAccessScanSettingControls = onAccessScanSettingControls;
		}

		protected override Task HandleAsync(EnableOnAccessScanCommand command, ICallerIdentity callerIdentity)
		{
			// Returning EnableAsync's task directly lets the caller's await follow the real enable
			// operation, including any fault, with no extra state machine here.
			return _onAccessScanSettingControls.EnableAsync();
		}
	}
}

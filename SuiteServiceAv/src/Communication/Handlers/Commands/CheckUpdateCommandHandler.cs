/*
 * Starts an update check by calling the engine updater's UpdateAsync with a fixed interactive
 * reason. It returns the updater's own task, so the caller awaits that operation and sees its
 * faults.
 */
using System.Threading.Tasks;
using Calvotor.Abstractions.Update;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
	internal sealed class CheckUpdateCommandHandler : CommandHandler<CheckUpdateCommand>
	{
		private readonly IEngineUpdaterControls _engineUpdater;

		/// <summary>
		/// This one static instance is shared by every handler instance and every call, so each
		/// update started here carries the same interactive reason.
		/// </summary>
		private static readonly Reason Reason = new Reason("Start checking for update",
			Reason.ReasonTrigger.Interactive);

		public CheckUpdateCommandHandler(IEngineUpdaterControls engineUpdater)
		{
			Check.NotNull(engineUpdater, nameof(engineUpdater));
			_engineUpdater = engineUpdater;
		}

		protected override Task HandleAsync(CheckUpdateCommand command, ICallerIdentity callerIdentity)
		{
			return _engineUpdater.UpdateAsync(Reason);
		}
	}
}

/*
 * Answers heartbeat commands with an already completed task and does nothing else, so a call only
 * shows that the service responds.
 */
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Communication.Commands;
using System.Threading.Tasks;

namespace Suite.Service.Communication.Handlers.Commands
{
	internal sealed class HeartbeatCommandHandler : Handler<Command, HeartbeatCommand>, ICommandHandler, ICanHandle<Command>
	{
		public Task HandleAsync( Command command, ICallerIdentity callerIdentity )
		{
			return Task.CompletedTask;
		}
	}
}

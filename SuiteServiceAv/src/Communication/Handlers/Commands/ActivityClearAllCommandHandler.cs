/*
 * Handles an ActivityClearAllCommand by clearing the injected activity controls. It reads neither
 * the command's payload nor the caller identity.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Service.Av.Activity;
using Suite.Service.Communication.Handlers.Commands;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
	internal sealed class ActivityClearAllCommandHandler : CommandHandler<ActivityClearAllCommand>
	{
		private readonly IActivityControls _activityControls;

		public ActivityClearAllCommandHandler(IActivityControls activityControls)
		{
			Check.NotNull(activityControls, nameof(activityControls));
			_activityControls = activityControls;
		}

		protected override Task HandleAsync(ActivityClearAllCommand command, ICallerIdentity callerIdentity)
		{
			// Clear runs synchronously before any task exists, so an exception from it escapes
			// HandleAsync directly instead of arriving as a faulted task.
			_activityControls.Clear();
			return Task.CompletedTask;
		}
	}
}

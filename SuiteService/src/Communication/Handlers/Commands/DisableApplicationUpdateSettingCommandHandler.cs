/*
 * Turns automatic application updates off when a DisableApplicationUpdateSettingCommand arrives,
 * whoever sends it.
 */
using Foundation.Annotations;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Communication.Commands;
using Suite.Service.Settings;
using System.Threading.Tasks;

namespace Suite.Service.Communication.Handlers.Commands
{
	internal sealed class DisableApplicationUpdateSettingCommandHandler : Handler<Command, DisableApplicationUpdateSettingCommand>, ICommandHandler, ICanHandle<Command>
	{
		private readonly IApplicationUpdateSettings updateSettings;

		public DisableApplicationUpdateSettingCommandHandler( IApplicationUpdateSettings updateSettings )
		{
			Check.NotNull( updateSettings, nameof( updateSettings ) );

			this.updateSettings = updateSettings;
		}

		public Task HandleAsync( Command command, ICallerIdentity callerIdentity )
		{
			var cmd = AsHandleable( command );

			// The caller identity is not used here, and repeating the command leaves the setting
			// false. The change is synchronous, so an already completed task is returned.
			updateSettings.AutoUpdateEnabled = false;

			return Task.CompletedTask;
		}
	}
}

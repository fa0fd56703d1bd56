/*
 * Sets the caller's run-on-Windows-launch flag from an UpdateClientSettingsCommand, on settings
 * fetched for that caller's client identity.
 */
using Foundation.Annotations;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Communication.Commands;
using Suite.Service.Settings;
using System.Threading.Tasks;

namespace Suite.Service.Communication.Handlers.Commands
{
	internal sealed class UpdateClientSettingsCommandHandler : Handler<Command, UpdateClientSettingsCommand>, ICommandHandler, ICanHandle<Command>
	{
		private readonly IClientSettingsService clientSettingsService;

		public UpdateClientSettingsCommandHandler( IClientSettingsService clientSettingsService )
		{
			Check.NotNull( clientSettingsService, nameof( clientSettingsService ) );

			this.clientSettingsService = clientSettingsService;
		}

		public Task HandleAsync( Command command, ICallerIdentity callerIdentity )
		{
			// The settings object is disposed as the method returns, after the flag is assigned.
			// If the cast below throws, it is still disposed, without the flag changed.
			using( var clientSettings = clientSettingsService.GetSettings( callerIdentity.ToClientIdentity() ) )
			{
				var cmd = AsHandleable( command );
				clientSettings.RunOnWindowsLaunch = cmd.RunOnWindowsLaunch;

				return Task.CompletedTask;
			}
		}
	}
}

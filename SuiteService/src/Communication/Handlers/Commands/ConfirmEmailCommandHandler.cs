/*
 * Handles an email-confirmation command: it casts the command to ConfirmEmailCommand and passes
 * the email and code, with the caller turned into a client identity, to the auth service.
 */
using Foundation.Annotations;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Communication.Commands;
using Suite.Service.Account.Auth;
using System;
using System.Threading.Tasks;

namespace Suite.Service.Communication.Handlers.Commands
{
	internal sealed class ConfirmEmailCommandHandler : Handler<Command, ConfirmEmailCommand>, ICommandHandler, ICanHandle<Command>
	{
		private readonly ISuiteAuthService authService;

		public ConfirmEmailCommandHandler( ISuiteAuthService authService )
		{
			this.authService = Check.NotNull( authService, nameof( authService ) );
		}

		public async Task HandleAsync( Command command, ICallerIdentity callerIdentity )
		{
			var cmd = AsHandleable( command );

            // The handler's task completes only when confirmation finishes, and an exception from
            // the auth service reaches the caller unchanged.
            await authService.ConfirmEmailAsync(
                callerIdentity.ToClientIdentity(),
				cmd.Email,
				cmd.Code ).ConfigureAwait( false );
		}
	}
}

/*
 * Signs a client in from a SignInCommand whose password arrives as protected bytes. The handler
 * exposes those bytes and turns them into a SecureString. It then passes that password, the email
 * and the caller's client identity to the auth service.
 */
using Foundation.Annotations;
using Foundation.Common.Security;
using Foundation.Common.Serialization;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Communication.Commands;
using Suite.Service.Account.Auth;
using System;
using System.Security;
using System.Threading.Tasks;

namespace Suite.Service.Communication.Handlers.Commands
{
	internal sealed class SignInCommandHandler : Handler<Command, SignInCommand>, ICommandHandler, ICanHandle<Command>
	{
		private readonly ISuiteAuthService authService;

		public SignInCommandHandler( ISuiteAuthService authService )
		{
			this.authService = Check.NotNull( authService, nameof( authService ) );
		}

		public async Task HandleAsync( Command command, ICallerIdentity callerIdentity )
		{
			var cmd = AsHandleable( command );

			// Both using blocks wrap the await, so the exposed bytes and the password are disposed
			// only after sign-in completes or throws.
			using( ObjectProtector.ExposeBytes( cmd.Password, out var bytes ) )
			using( var password = SecureStringSerializer.Deserialize( bytes ) )
                await authService.SignInAsync(
					callerIdentity.ToClientIdentity(),
					cmd.Email,
					password ).ConfigureAwait( false );
		}
	}
}

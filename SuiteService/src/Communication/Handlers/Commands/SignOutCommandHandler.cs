/*
 * Signs the calling client out through the auth service and turns two known failure types into
 * faults that the RPC caller can receive.
 */
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Communication.Commands;
using Suite.Common.Communication.Faults;
using Suite.Service.Account.Auth;
using System;
using System.Threading.Tasks;

namespace Suite.Service.Communication.Handlers.Commands
{
	internal sealed class SignOutCommandHandler : Handler<Command, SignOutCommand>, ICommandHandler, ICanHandle<Command>
	{
		private readonly ISuiteAuthService authService;

		public SignOutCommandHandler( ISuiteAuthService authService )
		{
			this.authService = Check.NotNull( authService, nameof( authService ) );
		}

		public async Task HandleAsync( Command command, ICallerIdentity callerIdentity )
		{
			// A session token error and an auth API error each become a fault named after its
			// fault type, carrying the exception's message. Any other exception passes through
			// unchanged.
			try
			{
                await authService.SignOutAsync( callerIdentity.ToClientIdentity() ).ConfigureAwait( false );
			}
			catch( SessionTokensException e )
			{
				throw FaultFactory.CreateFaultException( nameof( SessionTokensFault ), e.Message, new SessionTokensFault() );
			}
			catch( AuthApiException e )
			{
				throw FaultFactory.CreateFaultException( nameof( AuthFault ), e.Message, new AuthFault() );
			}
		}
	}
}

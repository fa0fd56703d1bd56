/*
 * Sends each authentication state change only to the client it concerns. On every AuthStateChanged
 * event, the handler wraps the event's client identity in a caller identity. It then sends an
 * AuthStateCallback with the new state and reason to that single target on the channel. The nested
 * class gives the target equality by id.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Rpc.Server;
using Suite.Common.Communication.Callbacks;
using Suite.Service.Account.Auth;
using System;

namespace Suite.Service.Communication.Handlers.Callbacks
{
	internal sealed class AuthStateCallbackService : ICallbackService
	{
		private readonly ISuiteAuthService authService;
		private readonly ICallbackTargetChannel callbackChannel;

		public AuthStateCallbackService( ISuiteAuthService authService, ICallbackTargetChannel callbackChannel )
		{
			Check.NotNull( authService, nameof( authService ) );
			Check.NotNull( callbackChannel, nameof( callbackChannel ) );

			this.authService = authService;
			this.callbackChannel = callbackChannel;
		}

		public void Initialize()
		{
			authService.AuthStateChanged += OnAuthStateChanged;
		}

		public void Dispose()
		{
			authService.AuthStateChanged -= OnAuthStateChanged;
		}

		private void OnAuthStateChanged( object sender, ValueEventArgs<AuthStateChangedData> e )
		{
			var data = e.Value;

			callbackChannel.SendCallback(
				new ClientIdentityCallerIdentity( data.ClientIdentity ),
				new AuthStateCallback( data.AuthState, data.Reason ) );
		}

		private sealed class ClientIdentityCallerIdentity : ICallerIdentity, IEquatable<ICallerIdentity>
		{
			private readonly string id;

			/// <summary>
			/// Only the id is kept, and the rest of the client identity is dropped.
			/// </summary>
			public ClientIdentityCallerIdentity( ClientIdentity clientIdentity )
			{
				Check.NotNull( clientIdentity, nameof( clientIdentity ) );

				id = clientIdentity.Id;
			}

			public string Id => id;

			public override int GetHashCode()
			{
				return id.GetHashCode();
			}

			public override bool Equals( object obj )
			{
				return obj is ICallerIdentity other && Equals( other );
			}

			/// <summary>
			/// Ids are compared ordinally and ignore case, so "ABC" and "abc" name the same caller,
			/// and a null other is never equal.
			/// </summary>
			public bool Equals( ICallerIdentity other )
			{
				return other != null && string.Equals( id, other.Id, StringComparison.OrdinalIgnoreCase );
			}
		}
	}
}

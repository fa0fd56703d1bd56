/*
 * Passes updater events on to clients as callbacks. The constructor registers a factory that
 * builds an ApplicationUpdateCallback from the updater's current state and details. Initialize
 * subscribes to UpdateChanged and UpdateFailed. Each change event calls the registration's Send,
 * while each failure goes straight to the callback channel as a one-off
 * ApplicationUpdateFailedCallback with the invocation type and error. Initialize must run before
 * any event is forwarded, and Dispose removes both subscriptions before releasing the
 * registration.
 */
using Foundation.Annotations;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Foundation.Update;
using Suite.Common.Communication.Callbacks;
using System;

namespace Suite.Service.Communication.Handlers.Callbacks
{
	internal sealed class ApplicationUpdateCallbackService : ICallbackService
	{
		private readonly IUpdater updater;
		private readonly ICallbackChannel callbackChannel;
		private readonly ICallbackRegistration applicationUpdateCallbackRegistration;

		public ApplicationUpdateCallbackService(
			IUpdater updater,
			ICallbackChannel callbackChannel,
			ICallbackRegistrar callbackRegistrar )
		{
			this.updater = Check.NotNull( updater, nameof( updater ) );
			this.callbackChannel = Check.NotNull( callbackChannel, nameof( callbackChannel ) );
			Check.NotNull( callbackRegistrar, nameof( callbackRegistrar ) );

			applicationUpdateCallbackRegistration = callbackRegistrar.Register<ApplicationUpdateCallback>( ApplicationUpdateCallbackFactory );
		}

		public void Initialize()
		{
			updater.UpdateChanged += OnUpdateChanged;
			updater.UpdateFailed += OnUpdateFailed;
		}

		public void Dispose()
		{
			// Unsubscribing comes first so that a late UpdateChanged event cannot call Send on the
			// registration disposed below.
			updater.UpdateChanged -= OnUpdateChanged;
			updater.UpdateFailed -= OnUpdateFailed;

			applicationUpdateCallbackRegistration.Dispose();
		}

		private void OnUpdateChanged( object sender, EventArgs e )
		{
			applicationUpdateCallbackRegistration.Send();
		}

		private void OnUpdateFailed( object sender, UpdateFailEventArgs e )
		{
			callbackChannel.SendCallback( new ApplicationUpdateFailedCallback { InvocationType = e.InvocationType, Error = e.Error } );
		}

		private ApplicationUpdateCallback ApplicationUpdateCallbackFactory()
		{
			return new ApplicationUpdateCallback
			{
				State = updater.UpdateState,
				Details = updater.UpdateDetails
			};
		}
	}
}

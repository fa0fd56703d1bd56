/*
 * Subscribes to update-failure callbacks from Initialize until Dispose. For failures of silent
 * automatic updates only, it shows an error toast whose text depends on the failure kind.
 */
using System;
using Foundation.Annotations;
using Foundation.Common.Reactive;
using Foundation.Composition;
using Foundation.Rpc.Client;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Update;
using Suite.Client.Presentation.Properties;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Common.Communication.Callbacks;

namespace Suite.Client.Presentation.Update
{
	sealed class ApplicationUpdateService : IContainerScopeService
	{
		readonly ICallbackObservable mCallbackObservable;
		readonly IMessageToastService mMessageToastService;

		/// <summary>
		/// Stays null until Initialize runs, so Dispose uses ?. and is harmless without a prior
		/// Initialize.
		/// </summary>
		IDisposable mSubscription;

		public ApplicationUpdateService(ICallbackObservable callbackObservable, IMessageToastService messageToastService)
		{
			mCallbackObservable = callbackObservable.NotNull(nameof(callbackObservable));
			mMessageToastService = messageToastService.NotNull(nameof(messageToastService));
		}


		public void Initialize()
		{
			mSubscription = mCallbackObservable.GetObservable<ApplicationUpdateFailedCallback>().Subscribe(ApplicationUpdateFailedCallbackHandler);
		}
        
		public void Dispose()
		{
			mSubscription?.Dispose();
		}

		/// <summary>
		/// Revoked and Exception get their own messages. Every other UpdateFail value falls through
		/// to the generic failure text.
		/// </summary>
		static string GetFailMessage(UpdateFail e) => e switch
		{
			UpdateFail.Revoked   => Resources.ApplicationUpdateRevoked,
			UpdateFail.Exception => Resources.ApplicationUpdateError,
			_                    => Resources.ApplicationUpdateFailed
		};
		
		void ApplicationUpdateFailedCallbackHandler(ApplicationUpdateFailedCallback e)
		{
			// Failures from any other invocation type produce no toast here.
			if (e.InvocationType != UpdateInvocationType.SilentAutomatic) return;
			
			var errorMessage = GetFailMessage(e.Error);
			// The toast carries a fixed tracking key along with the message.
			mMessageToastService.ShowError(errorMessage, (TrackingKey)"UpdateFailedReport.Trace");
		}
	}
}

/*
 * Pushes the engine updater's state and progress to callback clients. A registration built in the
 * constructor reads both values from the updater whenever it sends. Initialize hooks StateChanged
 * and ProgressChanged so that either one triggers a send, and Dispose unhooks them and disposes
 * the registration.
 */
using System;
using Calvotor.Abstractions.Update;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Rpc.Server;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Suite.Common.Av.Communication.Callbacks;

namespace Suite.Service.Av.Communication.Handlers.Callbacks
{
	internal sealed class AvUpdateCallbackService : ICallbackService
	{
		private readonly IEngineUpdater _engineUpdater;
		private readonly ICallbackRegistration _callbackRegistration;

		public AvUpdateCallbackService([NotNull] IEngineUpdater engineUpdater, [NotNull] ICallbackRegistrar callbackRegistrar)
		{
			Check.NotNull(engineUpdater, nameof(engineUpdater));
			_engineUpdater = engineUpdater;
			// Every send carries both current values, whether a state change or a progress change
			// triggered it, so a client can update from any single callback.
			_callbackRegistration = callbackRegistrar.Register<AvUpdateCallback>(() => new AvUpdateCallback
			{
				UpdateState = _engineUpdater.State,
				Progress = _engineUpdater.Progress
			});
		}

		public void Initialize()
		{
			_engineUpdater.StateChanged += OnStateChanged;
			_engineUpdater.ProgressChanged += OnProgressChanged;
		}

		public void Dispose()
		{
			_engineUpdater.StateChanged -= OnStateChanged;
			_engineUpdater.ProgressChanged -= OnProgressChanged;
			_callbackRegistration.Dispose();
		}

		private void OnProgressChanged(object sender, EventArgs e)
		{
			_callbackRegistration.Send();
		}

		private void OnStateChanged(object sender, EventArgs e)
		{
			_callbackRegistration.Send();
		}
	}
}

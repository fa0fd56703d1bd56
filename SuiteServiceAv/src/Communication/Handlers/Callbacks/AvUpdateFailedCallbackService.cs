/*
 * Forwards each engine update failure to callback clients as a one-off AvUpdateFailedCallback.
 * Unlike the other callback services, it keeps no registration or factory. The failure reason
 * arrives with the event and goes straight out through the callback channel. Initialize subscribes
 * to UpdateFailed and Dispose unsubscribes; the channel itself is not disposed here.
 */
using Calvotor.Abstractions.Update;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Suite.Common.Av.Communication.Callbacks;

namespace Suite.Service.Av.Communication.Handlers.Callbacks
{
	internal sealed class AvUpdateFailedCallbackService : ICallbackService
	{
		private readonly ICallbackChannel _callbackChannel;
		private readonly IEngineUpdater _engineUpdater;

		public AvUpdateFailedCallbackService([NotNull] IEngineUpdater engineUpdater, [NotNull] ICallbackChannel callbackChannel)
		{
			Check.NotNull(engineUpdater, nameof(engineUpdater));
			Check.NotNull(callbackChannel, nameof(callbackChannel));
			_engineUpdater = engineUpdater;
			_callbackChannel = callbackChannel;
		}

		public void Initialize()
		{
			_engineUpdater.UpdateFailed += OnUpdateFailed;
		}

		public void Dispose()
		{
			_engineUpdater.UpdateFailed -= OnUpdateFailed;
		}

		/// <summary>
		/// The reason is taken from the event arguments as they arrive, not read from updater
		/// state.
		/// </summary>
		private void OnUpdateFailed(object sender, Foundation.Common.ValueEventArgs<Foundation.Common.Reason> e)
		{
			_callbackChannel.SendCallback(new AvUpdateFailedCallback { Reason = e.Value });
		}
	}
}

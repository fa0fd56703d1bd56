/*
 * Pushes the combined state of the antivirus engine and the on-demand scan to callback clients.
 * One registration owns a factory that reads both current states, so a change in either source
 * sends a single AvStatusCallback carrying both values. Initialize subscribes to the two
 * StateChanged events, and Dispose removes them before disposing the registration.
 */
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Rpc.Server;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Suite.Common.Av.Communication.Callbacks;

namespace Suite.Service.Av.Communication.Handlers.Callbacks
{
	internal sealed class AvStatusCallbackService : ICallbackService
	{
		private readonly IEngineManager _engineManager;
		private readonly IOnDemandScanStateProvider _onDemandScanStateProvider;
		private readonly ICallbackRegistration _callbackRegistration;

		public AvStatusCallbackService([NotNull] IEngineManager engineManager, [NotNull] IOnDemandScanStateProvider onDemandScanStateProvider, [NotNull] ICallbackRegistrar callbackRegistrar)
		{
			Check.NotNull(engineManager, nameof(engineManager));
			Check.NotNull(onDemandScanStateProvider, nameof(onDemandScanStateProvider));
			Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));
			_engineManager = engineManager;
			_onDemandScanStateProvider = onDemandScanStateProvider;
			// The factory reads State from both sources each time it runs. Each send therefore
			// carries the latest value of both, not only the one whose change triggered it.
			_callbackRegistration = callbackRegistrar.Register<AvStatusCallback>(() => new AvStatusCallback
			{
				EngineState = _engineManager.State,
				ScanState = _onDemandScanStateProvider.State
			});
		}

		public void Initialize()
		{
			_engineManager.StateChanged += OnEngineStateChanged;
			_onDemandScanStateProvider.StateChanged += OnScanStateChanged;
		}

		public void Dispose()
		{
			_engineManager.StateChanged -= OnEngineStateChanged;
			_onDemandScanStateProvider.StateChanged -= OnScanStateChanged;
			_callbackRegistration.Dispose();
		}

		/// <summary>
		/// The old and new values in the event arguments go unused, because the factory reads the
		/// state again.
		/// </summary>
		private void OnEngineStateChanged(object sender, ValueChangedEventArgs<EngineState> e)
		{
			_callbackRegistration.Send();
		}

		private void OnScanStateChanged(object sender, ValueEventArgs<AvOnDemandScanState> e)
		{
			_callbackRegistration.Send();
		}
	}
}

/*
 * Moves the engine through Uninitialized, Initializing, Initialized and Uninitializing by opening
 * and closing the communication bridge, and raises StateChanged on each transition. Initialize and
 * Uninitialize run under one lock, so transitions never interleave. Each returns early unless it
 * starts from its expected state.
 */
using System;
using Calvotor.Abstractions.Engine;
using Calvotor.Aura.Communicator.Communication;
using Foundation.Annotations;
using Foundation.Common;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Manager.Engine
{
	internal class AuraEngineManager : IEngineManagerInternal
	{
		private readonly ILogger _logger;
		private readonly ICommunicationBridge _communicationBridge;
		private readonly object _stateLock = new object();
		private EngineState _state;

		public AuraEngineManager(ILogger<AuraEngineManager> logger, ICommunicationBridge communicationBridge)
		{
			Check.NotNull(logger, nameof(logger));
			Check.NotNull(communicationBridge, nameof(communicationBridge));

			_logger = logger;
			_communicationBridge = communicationBridge;
		}

		public event EventHandler<ValueChangedEventArgs<EngineState>>? StateChanged;
		public EngineState State
		{
			get => _state;
			// Raises StateChanged only on an actual change. Because every caller holds _stateLock,
			// handlers run inside the lock.
			private set
			{
				if (_state != value)
				{
					var oldState = _state;
					_state = value;

					_logger.LogTrace("New state: {0}", value);
					StateChanged.SafeInvoke(this, new ValueChangedEventArgs<EngineState>(oldState, _state));
				}
			}
		}

		public void Initialize()
		{
			lock (_stateLock)
			{
				if (State != EngineState.Uninitialized)
				{
					return;
				}

				State = EngineState.Initializing;
				try
				{
					_communicationBridge.Open();
				}
				catch
				{
					// A failed Open rolls back to Uninitialized so a later Initialize can retry,
					// and the exception still reaches the caller.
					State = EngineState.Uninitialized;
					throw;
				}
				State = EngineState.Initialized;
			}
		}

		public void Uninitialize()
		{
			lock (_stateLock)
			{
				if (State != EngineState.Initialized)
				{
					return;
				}

				State = EngineState.Uninitializing;
				try
				{
					_communicationBridge.Close();
				}
				finally
				{
					// The state ends Uninitialized even when Close throws, so the exception
					// propagates but the manager can be initialized again.
					State = EngineState.Uninitialized;
				}
			}
		}

		public void Dispose()
		{
			// Does nothing unless the manager is currently Initialized.
			Uninitialize();
		}
	}
}

/*
 * Bridges a USB monitor in the communication service to .NET subscribers by passing it a callback
 * that raises USBScanReceived for each insertion or removal report. InitialiseUSBMonitoringAsync
 * starts monitoring and then stays pending until UninitializeUSBMonitoringAsync completes the
 * shared task source, so callers must call uninitialise from elsewhere to release it.
 */
using Calvotor.Aura.Communicator.Communication.Models;

using Foundation.Annotations;
using Foundation.Common;

using System;
using System.Threading.Tasks;

using Calvotor.Aura.Communicator.Communication;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Communicator.Services
	{
	/// <summary>
	/// Class to notify new device insertion and removal in system
	/// </summary>
	internal class USBScanService: IUSBScanService
		{
		private readonly ICommunicationService _communicationService;
		private readonly ILogger<USBScanService> _logger;
		/// <summary>
		/// Set only when start returns Success, then completed and cleared by
		/// UninitializeUSBMonitoringAsync, which is what lets the initialise call return.
		/// </summary>
		private TaskCompletionSource<bool> _monitoringTaskSource;

		public event EventHandler<ValueEventArgs<USBScanActionData>> USBScanReceived;

		public USBScanService([NotNull] ICommunicationService communicationService, [NotNull] ILogger<USBScanService> logger)
			{
			Check.NotNull(communicationService, nameof(communicationService));
			Check.NotNull(logger, nameof(logger));

			_communicationService	= communicationService;
			_logger		= logger;
			}

		/// <inheritdoc />
		public async Task InitialiseUSBMonitoringAsync()
			{
			_logger.LogTrace($"{nameof(InitialiseUSBMonitoringAsync)}");

			var callback  = new NativeMethods.USBScanCallbackDelegate(OnUSBScanCallback);
			// RunContinuationsAsynchronously keeps the awaiting initialise code from running
			// inline on the thread that calls TrySetResult during uninitialise.
			var taskSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

			var status = _communicationService.StartUSBMonitoring(callback);
			switch (status)
				{
				case USBMonitorStatus.Success:
					_logger.LogInformation($"{nameof(InitialiseUSBMonitoringAsync)}: started successfully");
					break;
				case USBMonitorStatus.Failed:
					_logger.LogInformation($"{nameof(InitialiseUSBMonitoringAsync)}: failed to start");
					break;
				case USBMonitorStatus.Stopped:
					_logger.LogInformation($"{nameof(InitialiseUSBMonitoringAsync)}: stopped unexpectedly");
					break;
				case USBMonitorStatus.DelegateFailed:
					_logger.LogError($"{nameof(InitialiseUSBMonitoringAsync)}: failed to attach native callbacks to monitor");
					break;
				case USBMonitorStatus.AlreadyRunning:
					_logger.LogInformation($"{nameof(InitialiseUSBMonitoringAsync)}: already running");
					break;
				case USBMonitorStatus.AlreadyStopped:
					_logger.LogInformation($"{nameof(InitialiseUSBMonitoringAsync)}: already stopped");
					break;
				default:
					_logger.LogInformation($"{nameof(InitialiseUSBMonitoringAsync)}: unknown status");
					break;
				}

			// Any status other than Success completes the task with false at once, so the method
			// returns without waiting.
			if (status == USBMonitorStatus.Success)
				_monitoringTaskSource = taskSource;
			else
				taskSource.TrySetResult(false);

			await taskSource.Task.ConfigureAwait(false);
			// Keeps the callback delegate reachable until monitoring ends, so it is not collected
			// while the monitor may still call it.
			GC.KeepAlive(callback);
			}

		/// <inheritdoc />
		public async Task UninitializeUSBMonitoringAsync()
			{
			_logger.LogTrace($"{nameof(UninitializeUSBMonitoringAsync)}");

			try
				{
				_communicationService.StopUSBMonitoring();
				}
			finally
				{
				// Runs in finally so a pending initialise call is released even if
				// StopUSBMonitoring throws.
				_monitoringTaskSource?.TrySetResult(true);
				_monitoringTaskSource = null;
				}
			await Task.CompletedTask;
			}

		private void OnUSBScanCallback(USBScanActionData e)
			{
			_logger.LogTrace("Callback {@Data}", e);
			// Handlers run synchronously on whatever thread delivers the callback.
			USBScanReceived?.Invoke(this, new ValueEventArgs<USBScanActionData>(e));
			}
		}
	}

/*
 * Detects API calls that run too long. Each call start arms a one-shot timer keyed by the call's
 * id. Each call end removes that timer. If a timer fires first, it removes its own entry, logs the
 * hang and tracks a "detected" event. For control API calls it also asks the diagnostics launcher
 * to report an error. An end that finds no timer tracks "retrieved" instead. One lock guards the
 * timer map shared by the event handlers and the timer callbacks. Initialize must run for any
 * tracking to happen, and Dispose unsubscribes and waits for the remaining timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Calvotor.Aura.Communicator.Communication;

using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Composition;
using Foundation.Diagnostics.Launcher;
using Foundation.Tracking;
using Foundation.Tracking.Declarative;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

namespace Calvotor.Aura.Manager.Tracking
{
	/// <summary>
	/// Payload tracked for both outcomes, with JSON names for each field; Timeout is set only on
	/// "detected" events.
	/// </summary>
	[EventMetadata("other_report")]
	internal class ApiCallMethodHangEvent
	{
		[JsonProperty("action")]
		public string Action { get; init; }

		[JsonProperty("method_id")]
		public Guid? Id { get; init; }

		[JsonProperty("method_index")]
		public int? Index { get; init; }

		[JsonProperty("method_name")]
		public string MethodName { get; init; }

		[JsonProperty("timeout")]
		public TimeSpan? Timeout { get; init; }
	}

	internal class ApiCallHangTrackingServiceSettings : IApiCallHangTrackingServiceSettings
	{
		public ApiCallHangTrackingServiceSettings()
		{
		}

		/// <summary>
		/// Read on every access, so a changed quirk affects the next call started; a "timeout-ms"
		/// value of 5000 gives 5 seconds, and no value falls back to 2 minutes.
		/// </summary>
		public TimeSpan HangTimeout =>
			Foundation.Common.Debugging.Quirks.Instance["cti.meta.event.api-call-hang"].Get<long?>("timeout-ms").Value is long value
			? TimeSpan.FromMilliseconds(value)
			: _defaultHangTimeout;

		private static readonly TimeSpan _defaultHangTimeout = TimeSpan.FromMinutes(2);
	}

	internal class ApiCallHangTrackingService : IContainerScopeService
	{
		public ApiCallHangTrackingService(
			ILogger<ApiCallHangTrackingService> logger,
			ICommunicationServiceEvents communicationServiceEvents,
			IApiCallHangTrackingServiceSettings settings,
			IMetaEventTracker eventTracker,
			IDiagnosticsLauncher diagnosticsLauncher)
		{
			Check.NotNull(logger, nameof(logger));
			Check.NotNull(communicationServiceEvents, nameof(communicationServiceEvents));
			Check.NotNull(settings, nameof(settings));
			Check.NotNull(eventTracker, nameof(eventTracker));
			Check.NotNull(diagnosticsLauncher, nameof(diagnosticsLauncher));

			_logger = logger;
			_communicationServiceEvents = communicationServiceEvents;
			_settings = settings;
			_eventTracker = eventTracker;
			_diagnosticsLauncher = diagnosticsLauncher;
		}

		public void Initialize()
		{
			_communicationServiceEvents.ApiCallStart += CommunicationServiceEvents_ApiCallStart;
			_communicationServiceEvents.ApiCallEnd += CommunicationServiceEvents_ApiCallEnd;
		}

		public void Dispose()
		{
			_communicationServiceEvents.ApiCallStart -= CommunicationServiceEvents_ApiCallStart;
			_communicationServiceEvents.ApiCallEnd -= CommunicationServiceEvents_ApiCallEnd;

			Timer[] timers;
			lock (_lock)
			{
				// Timers are copied under the lock and disposed outside it, because waiting while
				// holding it would block elapsing callbacks that need the lock in RemoveTimer.
				timers = _timers.Values.ToArray();
			}

			foreach (var timer in timers)
				timer.DisposeAndWait();
		}

		private void CommunicationServiceEvents_ApiCallStart(object? sender, ApiCallStartEventArgs e)
		{
			// The timeout is captured per call so the value that armed the timer is also the one
			// logged and reported.
			var timeout = _settings.HangTimeout;

			lock (_lock)
			{
				// Dictionary.Add throws if the same id starts twice while its timer is still held;
				// the infinite period makes the timer fire at most once.
				_timers.Add(
					e.Id,
					new Timer(
						TimerElapsed,
						new ApiCallEventInfo(e.Id, e.Index, e.MethodName, e.Group, Environment.CurrentManagedThreadId, timeout),
						timeout,
						Timeout.InfiniteTimeSpan));
			}
		}

		private void CommunicationServiceEvents_ApiCallEnd(object? sender, ApiCallEndEventArgs e)
		{
			// False means the timer already fired and reported this call, or no timer was ever
			// registered for the id.
			if (!RemoveTimer(e.Id))
			{
				_logger.LogInformation("{MethodName}.", e.MethodName);

				_eventTracker.Track(
					new ApiCallMethodHangEvent
					{
						Action = "retrieved",
						Id = e.Id,
						Index = e.Index,
						MethodName = e.MethodName
					});
			}
		}

		/// <summary>
		/// Runs on a timer thread; the reporting failure is caught below so nothing escapes this
		/// async void method.
		/// </summary>
		private async void TimerElapsed(object? obj)
		{
			// Only the side that removes the entry proceeds, so a call ending at the same moment
			// cannot be reported both as detected and as finished normally.
			if (RemoveTimer(((ApiCallEventInfo)obj!).Id))
			{
				_logger.LogError(
					"Detected API {MethodName} calling stuck (thread trace timeout: {Timeout:c}, managed thread ID: {ThreadId}).",
					((ApiCallEventInfo)obj!).MethodName,
					((ApiCallEventInfo)obj!).Timeout,
					((ApiCallEventInfo)obj!).ThreadId);

				_eventTracker.Track(
					new ApiCallMethodHangEvent
					{
						Action = "detected",
						Id = ((ApiCallEventInfo)obj!).Id,
						Index = ((ApiCallEventInfo)obj!).Index,
						MethodName = ((ApiCallEventInfo)obj!).MethodName,
						Timeout = ((ApiCallEventInfo)obj!).Timeout
					});

				if (((ApiCallEventInfo)obj!).Group == ApiCallGroup.ControlApi)
				{
					try
					{
						await _diagnosticsLauncher.ReportErrorAsync(
							new ApiCallTimeoutException($"Detected {((ApiCallEventInfo)obj!).MethodName} calling failed."))
							.ConfigureAwait(false);
					}
					catch (Exception ex)
					{
						_logger.LogError(ex, "Unable to report API call hang and launch diagnostics.");
					}
				}
			}
		}

		private bool RemoveTimer(Guid id)
		{
			lock (_lock)
			{
				if (_timers.TryGetValue(id, out var timer))
				{
					_timers.Remove(id);

					// Disposed under the lock, so a callback already queued finds no entry and
					// does nothing.
					timer.Dispose();

					return true;
				}
			}

			return false;
		}

		private readonly ILogger _logger;
		private readonly ICommunicationServiceEvents _communicationServiceEvents;
		private readonly IApiCallHangTrackingServiceSettings _settings;
		private readonly IMetaEventTracker _eventTracker;
		private readonly IDiagnosticsLauncher _diagnosticsLauncher;

		private readonly Dictionary<Guid, Timer> _timers = new();
		private readonly object _lock = new();

		/// <summary>
		/// Timer state holding what the elapse handler reports; ThreadId is the thread that raised
		/// the start event.
		/// </summary>
		private record ApiCallEventInfo(Guid Id, int Index, string MethodName, ApiCallGroup Group, int ThreadId, TimeSpan Timeout);
	}
}

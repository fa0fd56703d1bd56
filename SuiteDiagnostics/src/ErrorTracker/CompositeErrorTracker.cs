/*
 * Fans one error report out to every tracker passed in at construction, running them in parallel.
 * Failures are written to the logger rather than reported through another tracker. The call throws
 * only if every tracker failed. Otherwise it returns the Guid from the first successful tracker in
 * registration order.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Suite.Diagnostics.ErrorTracker.Properties;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.ErrorTracking;
using Foundation.ErrorTracking.Dto;

namespace Suite.Diagnostics.ErrorTracker
{
	internal class CompositeErrorTracker : IErrorTracker
	{
		#region Fields

		private readonly ILogger
			_logger;

		private readonly IErrorTracker[]
			_errorTrackers;

		#endregion

		#region Constructors

		public CompositeErrorTracker(
			ILogger<CompositeErrorTracker> logger,
			IEnumerable<IErrorTracker> errorTrackers)
		{
			Check.NotNull(logger, nameof(logger));
			Check.NotNull(errorTrackers, nameof(errorTrackers));

			_logger = logger;
			// Snapshots the sequence so it is enumerated only once.
			_errorTrackers = errorTrackers.ToArray();
		}

		#endregion

		#region Interface IErrorTracker

		public async Task<Guid> TrackErrorAsync(
			ExceptionInfo exception,
			Boolean fatal,
			IEnumerable<IFileInfo> attachments,
			IReadOnlyDictionary<String, Object> properties)
		{
			// start parallel execution for all trackers
			var tasks = new List<(IErrorTracker errorTracker, Task<Guid> task)>(_errorTrackers.Length);
			// Task.Run keeps a tracker that blocks before its first await from delaying the start
			// of the others.
			foreach (var errorTracker in _errorTrackers)
				tasks.Add((errorTracker, Task.Run(
					() => errorTracker.TrackErrorAsync(exception, fatal, attachments, properties))));

			// wait for all trackers
			try
			{
				await Task
					.WhenAll(tasks.Select(p => p.task))
					.ConfigureAwait(false);
			}
			catch
			{
				// report any errors w/o the failing tracker to avoid endless loop
				foreach (var faulted in tasks.Where(p => p.task.IsFaulted))
				{
					_logger.LogError(
						faulted.task.Exception!.InnerException,
						Resources.TrackError_Failed,
						faulted.errorTracker.GetType().Name);
				}

				// Example: with trackers A, B and C where only B fails, B is logged, nothing is
				// thrown, and A's Guid is returned. If all fail, the first tracker's exception is
				// rethrown.
				if (tasks.All(p => p.task.IsFaulted))
					throw tasks.First(p => p.task.IsFaulted).task.Exception!.InnerException!;
			}

			// return result of the first successful tracker
			return tasks.First(p => !p.task.IsFaulted).task.Result;
		}

		#endregion
	}
}

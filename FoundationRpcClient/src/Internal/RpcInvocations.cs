/*
 * Tracks in-flight RPC tasks with a description each so they can be awaited. Watch registers a
 * task and removes it when it completes; WaitAll waits on the tasks present at that moment.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Foundation.Annotations;
using NLog;
using System.Globalization;

namespace Foundation.Rpc.Client.Internal
{
	internal sealed class RpcInvocations
	{
		private static readonly ILogger Log = LogManager.GetCurrentClassLogger();

		private readonly ConcurrentDictionary<Task, string> invocations;

		public RpcInvocations()
		{
			this.invocations = new ConcurrentDictionary<Task, string>();
		}

		public void Watch(Task task, string description)
		{
			Check.NotNull(task, nameof(task));
			Check.NotNull(description, nameof(description));

			// A task that is already watched is ignored, so it keeps its first description and
			// gets only one removal continuation.
			if (this.invocations.TryAdd(task, description))
			{
				task.ContinueWith(
					t => this.invocations.TryRemove(t, out _),
					CancellationToken.None,
					TaskContinuationOptions.None,
					TaskScheduler.Default);
			}
		}

		public void WaitAll(TimeSpan timeout)
		{
			// The task set is fixed here, so tasks added during the wait are not waited on.
			var tasks = this.invocations.Keys.ToArray();
			var descriptions = this.invocations.Values;

			// Task.WaitAll throws AggregateException if any task faulted or was cancelled. That
			// exception is swallowed, so no warning is logged in that case.
			try
			{
				if (!Task.WaitAll(tasks, timeout))
				{
					Log.Warn(CultureInfo.InvariantCulture, "RPC invocations have {0} remaining.  Outstanding RPCs are: {1}", timeout, string.Join(", ", descriptions));
				}
			}
			catch (AggregateException)
			{
			}
		}
	}
}

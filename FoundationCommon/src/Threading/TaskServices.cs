using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;

namespace Foundation.Common.Threading
{
    /// <summary>
    /// Task helpers: waiting for events, states and conditions, racing tasks, and raising events
    /// without letting a subscriber's exception reach the raiser.
    /// </summary>
    public static class TaskServices
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(250);

        /// <summary>
        /// Calls every subscriber of <paramref name="handler"/>; a subscriber that throws is
        /// reported through <see cref="ExceptionPolicy"/> and the others are still called.
        /// </summary>
        public static Task SafeInvokeAsync<TEventArgs>(EventHandler<TEventArgs>? handler, object sender, TEventArgs args)
        {
            if (handler == null)
            {
                return Task.CompletedTask;
            }

            foreach (EventHandler<TEventArgs> subscriber in handler.GetInvocationList())
            {
                try
                {
                    subscriber(sender, args);
                }
                catch (Exception exception)
                {
                    ExceptionPolicy.ReportException(exception);
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>A task that never completes but is cancelled when the token is.</summary>
        public static Task ToCancelledTask(CancellationToken cancellationToken)
        {
            var completion = new TaskCompletionSource<Void>(TaskCreationOptions.RunContinuationsAsynchronously);
            cancellationToken.Register(() => completion.TrySetCanceled(cancellationToken));
            return completion.Task;
        }

        /// <summary>Completes, without error, when any of the tokens is cancelled.</summary>
        public static Task WhenCancelled(params CancellationToken[] cancellationTokens)
        {
            Check.NotNull(cancellationTokens, nameof(cancellationTokens));

            var completion = new TaskCompletionSource<Void>(TaskCreationOptions.RunContinuationsAsynchronously);
            var registrations = cancellationTokens.Select(token => token.Register(() => completion.TrySetResult(default(Void)))).ToList();
            completion.Task.ContinueWith(_ => registrations.ForEach(registration => registration.Dispose()), TaskScheduler.Default);
            return completion.Task;
        }

        /// <summary>Waits for the next raise of an event; the handler is detached afterwards.</summary>
        public static Task WaitForEventAsync(Action<EventHandler> attachHandler, Action<EventHandler> detachHandler, CancellationToken token)
        {
            Check.NotNull(attachHandler, nameof(attachHandler));
            Check.NotNull(detachHandler, nameof(detachHandler));

            var completion = new TaskCompletionSource<Void>(TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler handler = (sender, args) => completion.TrySetResult(default(Void));
            return WaitAsync(completion, () => attachHandler(handler), () => detachHandler(handler), token);
        }

        /// <summary>Waits for the next raise of an event and returns its arguments.</summary>
        public static Task<TEventArgs> WaitForEventAsync<TEventArgs>(
            Action<EventHandler<TEventArgs>> attachHandler,
            Action<EventHandler<TEventArgs>> detachHandler,
            CancellationToken token)
        {
            return WaitForEventAsync(attachHandler, detachHandler, _ => true, token);
        }

        /// <summary>Waits for the first raise of an event whose arguments match the predicate.</summary>
        public static Task<TEventArgs> WaitForEventAsync<TEventArgs>(
            Action<EventHandler<TEventArgs>> attachHandler,
            Action<EventHandler<TEventArgs>> detachHandler,
            Func<TEventArgs, bool> predicate,
            CancellationToken token)
        {
            Check.NotNull(attachHandler, nameof(attachHandler));
            Check.NotNull(detachHandler, nameof(detachHandler));
            Check.NotNull(predicate, nameof(predicate));

            var completion = new TaskCompletionSource<TEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler<TEventArgs> handler = (sender, args) =>
            {
                try
                {
                    if (predicate(args))
                    {
                        completion.TrySetResult(args);
                    }
                }
                catch (Exception exception)
                {
                    completion.TrySetException(exception);
                }
            };
            return WaitAsync(completion, () => attachHandler(handler), () => detachHandler(handler), token);
        }

        /// <summary>
        /// Attaches to the event, then starts <paramref name="action"/>, so that a raise caused by
        /// the action is not missed, and waits for the raise.
        /// </summary>
        public static async Task<TEventArgs> WaitForEventAsync<TEventArgs>(
            Func<Task> action,
            Action<EventHandler<TEventArgs>> attachHandler,
            Action<EventHandler<TEventArgs>> detachHandler,
            CancellationToken token)
        {
            Check.NotNull(action, nameof(action));

            var eventTask = WaitForEventAsync(attachHandler, detachHandler, token);
            await action().ConfigureAwait(false);
            return await eventTask.ConfigureAwait(false);
        }

        public static Task<TEventArgs> WaitForEventAsync<TEventArgs>(
            Action action,
            Action<EventHandler<TEventArgs>> attachHandler,
            Action<EventHandler<TEventArgs>> detachHandler,
            CancellationToken token)
        {
            Check.NotNull(action, nameof(action));

            return WaitForEventAsync(() =>
            {
                action();
                return Task.CompletedTask;
            }, attachHandler, detachHandler, token);
        }

        /// <summary>
        /// Completes once <paramref name="getState"/> returns <paramref name="state"/>: at once when
        /// it already does, else on the change event after which it does.
        /// </summary>
        public static Task WaitForStateAsync<TState>(
            TState state,
            Func<TState> getState,
            Action<EventHandler> attachHandler,
            Action<EventHandler> detachHandler,
            CancellationToken token)
        {
            Check.NotNull(getState, nameof(getState));
            Check.NotNull(attachHandler, nameof(attachHandler));
            Check.NotNull(detachHandler, nameof(detachHandler));

            var completion = new TaskCompletionSource<Void>(TaskCreationOptions.RunContinuationsAsynchronously);
            void CheckState()
            {
                try
                {
                    if (EqualityComparer<TState>.Default.Equals(getState(), state))
                    {
                        completion.TrySetResult(default(Void));
                    }
                }
                catch (Exception exception)
                {
                    completion.TrySetException(exception);
                }
            }

            EventHandler handler = (sender, args) => CheckState();
            return WaitAsync(completion, () =>
            {
                attachHandler(handler);
                CheckState();
            }, () => detachHandler(handler), token);
        }

        /// <summary>Polls <paramref name="condition"/> until it holds; returns true then.</summary>
        public static Task<bool> WaitUntil(Func<bool> condition, CancellationToken token)
        {
            return WaitUntil(condition, Timeout.InfiniteTimeSpan, token);
        }

        /// <summary>
        /// Polls <paramref name="condition"/> until it holds, returning true, or until the timeout
        /// passes, returning false.
        /// </summary>
        public static async Task<bool> WaitUntil(Func<bool> condition, TimeSpan timeout, CancellationToken token)
        {
            Check.NotNull(condition, nameof(condition));

            var deadline = timeout == Timeout.InfiniteTimeSpan ? DateTime.MaxValue : DateTime.UtcNow + timeout;
            while (!condition())
            {
                var left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                {
                    return false;
                }

                await Task.Delay(left < PollInterval ? left : PollInterval, token).ConfigureAwait(false);
            }

            return true;
        }

        /// <summary>
        /// Starts every function with a shared token, waits for the first to end, cancels the rest
        /// and returns the first one's outcome.
        /// </summary>
        public static async Task WhenAnyCancelRest(IEnumerable<Func<CancellationToken, Task>> taskFuncs, CancellationToken token)
        {
            await WhenAnyCancelRest(Check.NotNull(taskFuncs, nameof(taskFuncs)).Select(taskFunc => new Func<CancellationToken, Task<Void>>(async innerToken =>
            {
                await taskFunc(innerToken).ConfigureAwait(false);
                return default(Void);
            })), token).ConfigureAwait(false);
        }

        public static async Task<T> WhenAnyCancelRest<T>(IEnumerable<Func<CancellationToken, Task<T>>> taskFuncs, CancellationToken token)
        {
            Check.NotNull(taskFuncs, nameof(taskFuncs));

            using (var race = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                var tasks = taskFuncs.Select(taskFunc => taskFunc(race.Token)).ToList();
                var first = await Task.WhenAny(tasks).ConfigureAwait(false);
                race.Cancel();

                foreach (var task in tasks.Where(task => task != first))
                {
                    // The losers end on their own; their outcome is observed and dropped.
                    _ = task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                }

                return await first.ConfigureAwait(false);
            }
        }

        private static async Task<T> WaitAsync<T>(TaskCompletionSource<T> completion, Action attach, Action detach, CancellationToken token)
        {
            using (token.Register(() => completion.TrySetCanceled(token)))
            {
                attach();
                try
                {
                    return await completion.Task.ConfigureAwait(false);
                }
                finally
                {
                    detach();
                }
            }
        }
    }
}

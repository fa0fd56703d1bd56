/*
 * Convenience overloads over IUIThreadScheduler that check the scheduler and then route to the
 * interface's Invoke or generic InvokeAsync. They wrap void actions into functions that return
 * null and supply CancellationToken.None where no token is given.
 */
using Foundation.Annotations;
using System;
using SG9KiyIbtdgGDf12qr;
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Sdk.Presentation.Threading
{
    public static class UIThreadSchedulerExtensions
    {
        /// <summary>
        /// An Action has no result, so it is wrapped in a Func&lt;object&gt; that returns null. The
        /// returned Task completes when the underlying Task&lt;object&gt; does, and the caller's
        /// token is passed through unchanged.
        /// </summary>
        public static Task InvokeAsync(this IUIThreadScheduler scheduler, Action action, CancellationToken cancellationToken)
        {

            Check.NotNull(scheduler, z2jc63fLkugS1X8Q9N.tE1kD1vbB(unchecked(1570180287 + -1557592733) ^ 12588468));

            Check.NotNull(action, z2jc63fLkugS1X8Q9N.tE1kD1vbB(unchecked(274461562 - -120207538) ^ 394669676));
            return scheduler.InvokeAsync<object>(() =>
            {
                action();
                return null;
            }, cancellationToken);
        }

        public static Task<T> InvokeAsync<T>(this IUIThreadScheduler scheduler, Func<T> func)
        {
            Check.NotNull(scheduler, z2jc63fLkugS1X8Q9N.tE1kD1vbB(unchecked(-(965297163)) ^ -965297053));
            return scheduler.InvokeAsync(func, CancellationToken.None);
        }

        /// <summary>
        /// Forwards with CancellationToken.None. The returned task completes with the task produced by func.
        /// </summary>
        public static Task InvokeAsync(this IUIThreadScheduler scheduler, Func<Task> func)
        {
            Check.NotNull(scheduler, z2jc63fLkugS1X8Q9N.tE1kD1vbB(unchecked(274461562 - -120207538) ^ 394668986));
            // Without Unwrap the caller would receive a Task<Task> that completes once func hands
            // back its task, before that task itself finishes.
            return scheduler.InvokeAsync(func, CancellationToken.None).Unwrap();
        }

        public static void Invoke(this IUIThreadScheduler scheduler, Action action)
        {

            Check.NotNull(scheduler, z2jc63fLkugS1X8Q9N.tE1kD1vbB(608517351 ^ 1538323046 ^ 2146814231));

            Func<object> wrapper = () =>
            {
                action();
                return null;
            };

            // Runs synchronously: the call returns once the scheduler's Invoke returns, and the
            // wrapper's null result is discarded.
            scheduler.Invoke(wrapper);
        }
    }
}

using System;
using System.Threading.Tasks;
using Foundation.Common.Reactive;
using Foundation.Rpc;
using Foundation.Rpc.Client;

namespace Program.Tests.Service
{
    /// <summary>
    /// Waits for the first callback of a kind that satisfies a condition.
    /// </summary>
    internal static class CallbackWaiter
    {
        public static async Task<T> WaitForAsync<T>(this ICallbackObservable callbacks, Func<T, bool> condition, TimeSpan timeout)
            where T : Callback
        {
            // Continuations run asynchronously, so the awaiting code does not run inside the
            // observable's delivery of the callback.
            var received = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The subscription is made synchronously at the call, so callers can start the wait
            // before sending the request. It is disposed once the wait ends, by result or by
            // timeout.
            using (callbacks.GetObservable<T>().Subscribe(callback =>
                   {
                       if (condition(callback))
                       {
                           // Only the first matching callback counts, because later ones make
                           // TrySetResult return false.
                           received.TrySetResult(callback);
                       }
                   }))
            {
                var finished = await Task.WhenAny(received.Task, Task.Delay(timeout)).ConfigureAwait(false);
                if (finished != received.Task)
                {
                    throw new TimeoutException("No " + typeof(T).Name + " came within " + timeout);
                }

                // Reached only once the task has completed, so this returns at once.
                return await received.Task.ConfigureAwait(false);
            }
        }
    }
}

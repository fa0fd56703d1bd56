using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Threading
{
    public static class WaitHandleExtensions
    {
        /// <summary>
        /// Completes when the handle is signalled, without holding a thread while waiting; the
        /// token cancels the wait.
        /// </summary>
        public static Task WaitOneAsync(this WaitHandle waitHandle, CancellationToken cancellationToken)
        {
            Check.NotNull(waitHandle, nameof(waitHandle));

            var completion = new TaskCompletionSource<Void>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Runs once and never times out, so timedOut is always false here.
            var registration = ThreadPool.RegisterWaitForSingleObject(
                waitHandle,
                (state, timedOut) => completion.TrySetResult(default(Void)),
                null,
                Timeout.Infinite,
                true);
            // An already cancelled token cancels the task on return.
            var cancellation = cancellationToken.Register(() => completion.TrySetCanceled(cancellationToken));
            // Once complete by either path, the wait and the token registration are released; the
            // default scheduler keeps this off the caller's context.
            completion.Task.ContinueWith(_ =>
            {
                registration.Unregister(null);
                cancellation.Dispose();
            }, TaskScheduler.Default);
            return completion.Task;
        }
    }
}

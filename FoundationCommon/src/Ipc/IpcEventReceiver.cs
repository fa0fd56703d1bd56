using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Ipc
{
    /// <summary>
    /// Waits for a named event other processes signal through <see cref="IpcEvent.Set"/>.
    /// </summary>
    public sealed class IpcEventReceiver : IDisposable
    {
        private readonly EventWaitHandle _event;

        private IpcEventReceiver(string name)
        {
            _event = new EventWaitHandle(false, EventResetMode.AutoReset, name);
        }

        /// <summary>
        /// The event of this name for the current process, known to others by the process name.
        /// </summary>
        public static IpcEventReceiver ForCurrentProcess(string eventName)
        {
            Check.NotEmpty(eventName, nameof(eventName));

            using var process = System.Diagnostics.Process.GetCurrentProcess();
            return new IpcEventReceiver(IpcEvent.GetName(process.ProcessName, eventName));
        }

        /// <summary>
        /// True when the event was signalled; false when the token was cancelled first.
        /// </summary>
        public Task<bool> WaitForEventAsync(CancellationToken cancellationToken)
        {
            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var registration = ThreadPool.RegisterWaitForSingleObject(_event, (_, timedOut) => completion.TrySetResult(!timedOut), null, Timeout.Infinite, true);
            var cancellation = cancellationToken.Register(() => completion.TrySetResult(false));
            completion.Task.ContinueWith(_ =>
            {
                cancellation.Dispose();
                registration.Unregister(null);
            }, TaskScheduler.Default);
            return completion.Task;
        }

        public void Dispose()
        {
            _event.Dispose();
        }
    }
}

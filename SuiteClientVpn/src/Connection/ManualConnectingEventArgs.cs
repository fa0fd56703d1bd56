/*
 * Lets a ManualConnecting handler supply a Cancel task. Until one is set, Cancel returns an
 * already completed task with the result false.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Suite.Client.Vpn.Connection
{
    public sealed class ManualConnectingEventArgs : EventArgs
    {
        private Task<bool> _task;
        public Task<bool> Cancel => _task ?? Task.FromResult(false);

        public void SetCancelTask(Task<bool> task)
        {
            Check.NotNull(task, nameof(task));
            // A second call throws, so only the first task set through SetCancelTask takes effect.
            if (_task != null)
            {
                throw new InvalidOperationException(@"Cancel task has already completed.");
            }

            _task = task;
        }
    }
}

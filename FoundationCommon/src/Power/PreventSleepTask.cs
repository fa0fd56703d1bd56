using System;
using Foundation.Annotations;

namespace Foundation.Common.Power
{
    public sealed class PreventSleepTask : IPreventSleepTask
    {
        private readonly IDisposable _request;

        public PreventSleepTask(IThreadExecutionState threadExecutionState)
        {
            // The system is held awake from here on; Dispose releases this one request.
            _request = Check.NotNull(threadExecutionState, nameof(threadExecutionState)).RequireSystem();
        }

        public void Dispose() => _request.Dispose();
    }
}

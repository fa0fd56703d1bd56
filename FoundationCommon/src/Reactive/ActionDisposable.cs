using System;
using System.Threading;

namespace Foundation.Common.Reactive
{
    /// <summary>Runs an action the first time it is disposed.</summary>
    internal sealed class ActionDisposable : IDisposable
    {
        private Action? _dispose;

        public ActionDisposable(Action dispose)
        {
            _dispose = dispose;
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref _dispose, null)?.Invoke();
        }
    }
}

using System;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation
{
    /// <summary>
    /// Holds a value and runs the release action once, on the first Dispose.
    /// </summary>
    public sealed class Ownership<T> : IOwnership<T>
    {
        private readonly T _owned;
        private Action<T>? _release;

        public Ownership(T owned, Action<T> release)
        {
            Check.NotNull(release, nameof(release));

            _owned = owned;
            _release = release;
        }

        public T Owned => _owned;

        public void Dispose()
        {
            System.Threading.Interlocked.Exchange(ref _release, null)?.Invoke(_owned);
        }
    }
}

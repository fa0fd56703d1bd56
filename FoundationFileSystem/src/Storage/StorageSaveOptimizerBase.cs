using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.FileSystem.Storage
{
    /// <summary>
    /// Wraps a storage so that saves asked for in quick succession are written once: a save waits
    /// a short while and then writes the items of the last provider given. Loading and disposing
    /// write a waiting save first.
    /// </summary>
    public abstract class StorageSaveOptimizerBase<T> : IStorage<T>, IDisposable
    {
        private static readonly TimeSpan SaveDelay = TimeSpan.FromSeconds(2);

        private readonly IStorage<T> _decoratee;
        private readonly object _sync = new object();
        private Func<IReadOnlyCollection<T>>? _pendingProvider;
        private bool _disposed;

        protected StorageSaveOptimizerBase(IStorage<T> decoratee)
        {
            _decoratee = Check.NotNull(decoratee, nameof(decoratee));
        }

        public IReadOnlyCollection<T> Load()
        {
            Flush();
            return _decoratee.Load();
        }

        public void Save(Func<IReadOnlyCollection<T>> itemsProvider)
        {
            Check.NotNull(itemsProvider, nameof(itemsProvider));

            lock (_sync)
            {
                if (_disposed)
                {
                    _decoratee.Save(itemsProvider);
                    return;
                }

                var scheduled = _pendingProvider != null;
                _pendingProvider = itemsProvider;
                if (!scheduled)
                {
                    _ = Task.Delay(SaveDelay).ContinueWith(_ => Flush(), TaskScheduler.Default);
                }
            }
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _disposed = true;
            }

            Flush();
        }

        private void Flush()
        {
            Func<IReadOnlyCollection<T>>? provider;
            lock (_sync)
            {
                provider = _pendingProvider;
                _pendingProvider = null;
            }

            if (provider != null)
            {
                _decoratee.Save(provider);
            }
        }
    }
}

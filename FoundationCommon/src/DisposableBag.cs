using System;
using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Common
{
    /// <summary>
    /// Holds disposables and disposes them together, the last added first.
    /// Anything added after the bag was disposed is disposed at once.
    /// </summary>
    public sealed class DisposableBag : IDisposable
    {
        private readonly object _syncRoot = new object();
        private List<IDisposable>? _items;

        /// <summary>
        /// Initializes a new instance of the <see cref="DisposableBag"/> class.
        /// </summary>
        public DisposableBag()
            : this(0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisposableBag"/> class.
        /// </summary>
        /// <param name="subscriptionsCapacity">The number of items the bag is expected to hold.</param>
        public DisposableBag(int subscriptionsCapacity)
        {
            _items = new List<IDisposable>(subscriptionsCapacity);
        }

        /// <summary>
        /// Adds a disposable to the bag.
        /// </summary>
        /// <param name="disposable">The disposable.</param>
        public void Add([NotNull] IDisposable disposable)
        {
            Check.NotNull(disposable, nameof(disposable));

            lock (_syncRoot)
            {
                if (_items != null)
                {
                    _items.Add(disposable);
                    return;
                }
            }

            disposable.Dispose();
        }

        /// <summary>
        /// Disposes every item in the bag, the last added first.
        /// </summary>
        public void Dispose()
        {
            List<IDisposable>? items;
            lock (_syncRoot)
            {
                items = _items;
                _items = null;
            }

            if (items == null)
                return;

            List<Exception>? errors = null;
            for (var i = items.Count - 1; i >= 0; i--)
            {
                try
                {
                    items[i].Dispose();
                }
                catch (Exception e)
                {
                    (errors ??= new List<Exception>()).Add(e);
                }
            }

            if (errors != null)
                throw new AggregateException(errors);
        }
    }
}

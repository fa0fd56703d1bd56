/*
 * An abstract base that binds one key in a data container to a typed, cached value, leaving the
 * actual read and write of the stored form to subclasses through TryReadValue and WriteValue. The
 * cache is read and written under a single lock, and change events are raised only after that lock
 * is released. The container's own ValueChanged event is subscribed only while this object has
 * handlers. Each container change re-reads the key and raises the event only when the comparer
 * sees a different value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using Foundation.Annotations;
using NLog;

namespace Foundation.Common.Data.Persistence
{
    internal abstract class DataContainerValuable<T> : Valuable<T>
    {
        private readonly IDataContainer dataContainer;
        private readonly string key;
        private readonly T defaultValue;
        private readonly IEqualityComparer<T> comparer;
        private readonly object syncRoot;
        private readonly ILogger logger;
        /// <summary>
        /// Holds the last value read or written. A value equal to default(T) counts as not loaded.
        /// </summary>
        private T cachedValue;
        /// <summary>
        /// Count of added handlers, used so the container event is subscribed only once.
        /// </summary>
        private int valueChangedSubscribers;
        /// <summary>
        /// Tracks the added handlers only so that remove can tell whether a given handler was ever
        /// registered.
        /// </summary>
        private event EventHandler<ValueEventArgs<T>> subscribedHandlers;
        
        protected abstract bool TryReadValue(IDataContainer container, string key, [MaybeNullWhen(false)] out T value);
        protected abstract void WriteValue(IDataContainer container, string key, T value);

        protected DataContainerValuable(IDataContainer container, string key, T defaultValue, IEqualityComparer<T> comparer)
        {
            Check.NotNull(container, nameof(container));
            Check.NotNull(key, nameof(key));
            Check.NotNull(comparer, nameof(comparer));
            
            this.dataContainer = container;
            this.key = key;
            this.defaultValue = defaultValue;
            this.comparer = comparer;
            this.syncRoot = new object();
            this.logger = LogManager.GetLogger(GetType().ToString());
        }

        public override event EventHandler<ValueEventArgs<T>> ValueChanged
        {
            add
            {
                // The container event is subscribed once, when the first handler is added, and
                // released when the count drops back to zero.
                if (Interlocked.Increment(ref valueChangedSubscribers) == 1)
                {
                    dataContainer.ValueChanged += dataContainer_ValueChanged;
                }
                subscribedHandlers += value;
                base.ValueChanged += value;
            }

            remove
            {
                var before = subscribedHandlers;
                subscribedHandlers -= value;
                // Removing a handler that was never added leaves the delegate reference unchanged,
                // and returning here keeps the count and the container subscription intact.
                if (ReferenceEquals(before, subscribedHandlers))
                {
                    return;
                }

                if (Interlocked.Decrement(ref valueChangedSubscribers) == 0)
                {
                    dataContainer.ValueChanged -= dataContainer_ValueChanged;
                }
                base.ValueChanged -= value;
            }
        }
        
        public override T Value
        {
            get
            {
                lock (syncRoot)
                {
                    // A cached value equal to default(T) under the comparer is treated as not
                    // loaded, so such a value is read from the container again on every access.
                    // For example, an int valuable whose stored value is 0 calls TryReadValue each
                    // time.
                    if (!comparer.Equals(cachedValue, default))
                    {
                        return cachedValue;
                    }

                    // If the read fails, defaultValue is cached and returned.
                    if (!TryReadValue(dataContainer, key, out cachedValue))
                    {
                        cachedValue = defaultValue;
                    }
                    return cachedValue;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    // A value equal to the cache causes no write and no event.
                    if (comparer.Equals(cachedValue, value))
                    {
                        return;
                    }
                    logger.Debug(CultureInfo.InvariantCulture, "Setting value {0}.{1}.", dataContainer, key);
                    var previousValue = cachedValue;
                    cachedValue = value;
                    // The cache is updated before the write. If WriteValue throws, the previous
                    // value is restored and the exception propagates without any event being
                    // raised.
                    try
                    {
                        WriteValue(dataContainer, key, value);
                    }
                    catch
                    {
                        cachedValue = previousValue;
                        throw;
                    }
                }
                // The event is raised outside the lock, so handlers run without holding syncRoot.
                RaiseValueChanged(value);
            }
        }

        public override string ToString()
        {
            return string.Format("Valuable {0}.{1}", dataContainer, key);
        }

        #region Event Handlers

        /// <summary>
        /// Runs on every container change, not only changes to this key, so it re-reads the key and
        /// compares it with the cache. A failed read keeps the cache unchanged and raises nothing.
        /// </summary>
        private void dataContainer_ValueChanged(object sender, EventArgs e)
        {
            var hasChanged = false;
            T newValue = default;
            lock (syncRoot)
            {
                if (TryReadValue(dataContainer, key, out var value))
                {
                    hasChanged = !comparer.Equals(value, cachedValue);
                    cachedValue = newValue = value;
                }
            }
            if (hasChanged)
            {
                logger.Debug(CultureInfo.InvariantCulture, "Value {0}.{1} has changed externally.", dataContainer, key);
                RaiseValueChanged(newValue);
            }
        }

        #endregion
    }
}

/*
 * Keeps values in memory in a thread-safe dictionary and keeps one child container per name in a
 * second dictionary. Opening the same child name twice returns the same instance, so data written
 * through one handle is visible through the other. Writing null deletes the key. Every write,
 * including deleting a key that is absent, raises ValueChanged on this container only and not on
 * its parent or children.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

namespace Foundation.Common.Data.Persistence
{
    public sealed class MemoryDataContainer : IDataContainer
    {
        private readonly ConcurrentDictionary<string, MemoryDataContainer> cache_container_;

        private readonly ConcurrentDictionary<string, object> cache_value_;

        private event EventHandler? valueChanged_;

        public MemoryDataContainer()
        {
            cache_container_ = new ConcurrentDictionary<string, MemoryDataContainer>();
            cache_value_ = new ConcurrentDictionary<string, object>();
        }

        public event EventHandler? ValueChanged
        {
            add { valueChanged_ += value; }
            remove { valueChanged_ -= value; }
        }

        public bool IsReadOnly => false;

        public bool TryRead(string key, Type targetType, [MaybeNullWhen(false)] out object value)
        {            
            // targetType is ignored; the stored object is returned as it is, with no conversion.
            return cache_value_.TryGetValue(key, out value);
        }
        public void Write(string key, object? value)
        {
            if (value == null)
            {
                cache_value_.TryRemove(key, out _);
            }
            else
            {
                cache_value_[key] = value;
            }

            valueChanged_?.Invoke(this, EventArgs.Empty);
        }

        public IDataContainer Open(string container)
        {
            // GetOrAdd may run the factory more than once when callers race, but only one instance
            // is stored and returned to all of them.
            return cache_container_.GetOrAdd(container, e => new MemoryDataContainer());
        }

        public IDataContainer OpenReadOnly(string container)
        {
            // Returns the writable child, so a container opened read-only here still accepts
            // writes.
            return Open(container);
        }

        public void Dispose()
        {
        }
    } // class MemoryDataContainer
} // namespace Foundation.Common.Data.Persistence

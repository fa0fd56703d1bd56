/*
 * An IDataContainer that keeps nothing. Every read misses, writes are discarded, Open and
 * OpenReadOnly hand back this same instance, and ValueChanged subscriptions are ignored, so the
 * event is never raised.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Foundation.Common.Data.Persistence
{
    public class DummyDataContainer : IDataContainer
    {
        public event EventHandler ValueChanged { add { } remove { } }

        public bool IsReadOnly => false;

        public bool TryRead(string key, Type targetType, [MaybeNullWhen(false)] out object value)
        {
            value = null;

            return false;
        }

        public IDataContainer OpenReadOnly(string container)
        {
            return this;
        }

        public void Write(string key, object value)
        {
        }

        public IDataContainer Open(string container)
        {
            return this;
        }

        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Has nothing to release; derived classes can override it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

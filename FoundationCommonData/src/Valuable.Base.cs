using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Foundation.Annotations;
using Foundation.Common;

namespace Foundation.Common.Data
{
    /// <summary>
    /// Wraps a value as a class so that it can be passed by reference.
    /// Provides an event that gets raised when it is changed.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    [DebuggerDisplay("{Value}")]
    public abstract class Valuable<T> : IValueProvider<T>, IValueChangedProvider<T>, IValuable<T>,
        IValueStorageProvider<T>
    {
        #region Fields

        /// <summary>
        /// Backing delegate for ValueChanged; updated with compare-exchange so concurrent add and
        /// remove calls do not lose handlers.
        /// </summary>
        private EventHandler<ValueEventArgs<T>> _valueChanged;

        #endregion

        #region Interface

        /// <summary>
        /// Gets or sets the value of this instance.
        /// </summary>
        /// <value>The value of this instance.</value>
        public abstract T Value { get; set; }

        /// <summary>
        /// Is raised when the value of this instance has changed.
        /// </summary>
        public virtual event EventHandler<ValueEventArgs<T>> ValueChanged
        {
            // Retries until the combined delegate is swapped in without another thread changing
            // the field in between.
            add
            {
                EventHandler<ValueEventArgs<T>> oldHandler, newHandler;
                do
                {
                    oldHandler = _valueChanged;
                    newHandler = (EventHandler<ValueEventArgs<T>>) Delegate.Combine(oldHandler, value);
                } while (Interlocked.CompareExchange(ref _valueChanged, newHandler, oldHandler) !=
                         oldHandler);
            }
            // Same retry loop as add; removing a handler that is not subscribed leaves the list
            // unchanged.
            remove
            {
                EventHandler<ValueEventArgs<T>> oldHandler, newHandler;
                do
                {
                    oldHandler = _valueChanged;
                    newHandler = (EventHandler<ValueEventArgs<T>>) Delegate.Remove(oldHandler, value);
                } while (Interlocked.CompareExchange(ref _valueChanged, newHandler, oldHandler) !=
                         oldHandler);
            }
        }

        #endregion

        #region Auxiliary

        /// <summary>
        /// Raises the <see cref="ValueChanged"/> event.
        /// </summary>
        protected void RaiseValueChanged(T value)
        {
            // Reads the field once through the null-conditional, so a concurrent unsubscribe
            // cannot cause a null reference here.
            _valueChanged?.Invoke(this, new ValueEventArgs<T>(value));
        }

        #endregion
    }

    /// <summary>
    /// Provides static methods to create instances of <see cref="Valuable{T}"/>.
    /// </summary>
    public static class Valuable
    {
        #region Interface

        /// <summary>
        /// Creates a new instance of <see cref="Valuable{T}"/> with the type specified by the "initialValue" parameter.
        /// </summary>
        public static Valuable<T> Create<T>(T initialValue)
        {
            return new ValuableImpl<T>(initialValue);
        }

        /// <summary>
        /// Wraps source so that setting a value uses comparer to decide whether anything changed.
        /// </summary>
        public static Valuable<T> CreateProxy<T>(Valuable<T> source,
            IEqualityComparer<T> comparer)
        {
            Check.NotNull(source, nameof(source));

            return new ComparerProxy<T>(source, comparer);
        }

        /// <summary>
        /// The inner holder is not reachable from outside, so the returned value can never change.
        /// </summary>
        public static Valuable<T> CreateReadOnly<T>(T initialValue)
        {
            return new ValuableImpl<T>(initialValue).AsReadOnly();
        }

        #endregion
    }

    /// <summary>
    /// Wraps a value as a class so that it can be passed by reference.
    /// Provides an event that gets raised when it is changed.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    [DebuggerDisplay("Value = {Value}")]
    internal sealed class ValuableImpl<T> : Valuable<T>
    {
        #region Fields

        /// <summary>
        /// Cached once per T; for reference types without overridden Equals this compares
        /// references.
        /// </summary>
        private static readonly IEqualityComparer<T> _defaultComparer = EqualityComparer<T>.Default;

        private T _value;

        #endregion

        #region Interface

        /// <summary>
        /// Creates a new instance with the given value.
        /// </summary>
        /// <param name="initialValue">The value.</param>
        public ValuableImpl(T initialValue)
        {
            _value = initialValue;
        }

        /// <summary>
        /// Gets or sets the value of this instance.
        /// </summary>
        /// <value>The value of this instance.</value>
        public override T Value
        {
            [DebuggerStepThrough]
            get => _value;
            set
            {
                // Setting an equal value is a no-op and raises no event, e.g. setting 5 over 5.
                if (_defaultComparer.Equals(_value, value))
                    return;

                // The field is written before the event so handlers that read Value see the new
                // value.
                _value = value;
                RaiseValueChanged(value);
            }
        }

        #endregion
    }
}

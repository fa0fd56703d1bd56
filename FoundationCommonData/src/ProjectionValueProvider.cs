/*
 * Keeps a projected copy of another provider's value: the projection is computed once at
 * construction and again on each source change event, and listeners are told only when the
 * projected value really changes. A source that raises no change events leaves the value at its
 * first projection.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Common.Data
{
    /// <summary>
    ///     This class wraps an existing IValueProvider and applies a projection to its value whenever the source value changes.
    /// </summary>
    public sealed class ProjectionValueProvider<TSource, TResult> : IValueProvider<TResult>, IValueChangedProvider<TResult>, IDisposable
    {
        private static readonly IEqualityComparer<TResult> ValueEqualityComparer = EqualityComparer<TResult>.Default;

        private readonly IValueProvider<TSource> _source;
        private readonly Func<TSource, TResult> _projector;

        public ProjectionValueProvider(IValueProvider<TSource> source, Func<TSource, TResult> projector)
        {
            _source = source ?? throw new ArgumentNullException(nameof(source));
            _projector = projector ?? throw new ArgumentNullException(nameof(projector));

            // Subscribing makes the source hold a reference to this object until Dispose removes
            // the handler.
            if (Source is IValueChangedProvider<TSource> valueChangedProvider) {
                valueChangedProvider.ValueChanged += OnSourceValueChanged;
            }

            Value = Projector(Source.Value);
        }

        public event EventHandler<ValueEventArgs<TResult>>? ValueChanged;

        public TResult Value { get; private set; }

        private IValueProvider<TSource> Source => _source;

        private Func<TSource, TResult> Projector => _projector;

        public void Dispose()
        {
            if (Source is IValueChangedProvider<TSource> valueChangedProvider) {
                valueChangedProvider.ValueChanged -= OnSourceValueChanged;
            }
        }

        private void OnSourceValueChanged(object sender, ValueEventArgs<TSource> e)
        {
            // Uses the value carried by the event; with a projector s => s.Length, a change from
            // "ab" to "cd" is suppressed by the default equality check.
            var newValue = Projector(e.Value);
            if (ValueEqualityComparer.Equals(Value, newValue))
                return;
            Value = newValue;
            ValueChanged.SafeEmit(this, newValue);
        }
    }
}

namespace Foundation.Common.Data
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;

	using Foundation.Annotations;
	using Foundation.Common.Diagnostics;

	/// <summary>
	/// An implementation of an <see cref="IValueProvider{TValue}"/> that allows the consumer
	/// to switch out the underlying source at any time while watching for value changes.
	/// </summary>
	[DebuggerDisplay("Value = {Value}, Source = {{{Source}}}")]
	public sealed class ValueProviderSwitch<T> : IValueProvider<T>, IValueChangedProvider<T>, IDisposable
	{
		/// <summary>
		/// The default comparer decides whether a source switch counts as a value change.
		/// </summary>
		private static readonly IEqualityComparer<T> DefaultComparer = EqualityComparer<T>.Default;
		private IValueProvider<T> m_source;

		/// <summary>
		/// Occurs when the source provider detects a value change and this provider emits the
		/// change notification.
		/// </summary>
		public event EventHandler<ValueEventArgs<T>>? ValueChanged;

		public ValueProviderSwitch(IValueProvider<T> source)
		{
			// Subscribing here means this instance stays reachable from the source until Dispose
			// or a switch detaches it.
			m_source = Check.NotNull(source, nameof(source));

			if (m_source is IValueChangedProvider<T> provider)
			{
				provider.ValueChanged += this.OnSourceValueChanged;
			}
		}

		/// <summary>
		/// Disposes the object by detaching the event handler from the provider (if any).
		/// </summary>
		public void Dispose()
		{
			// Only the current source is detached. Sources replaced earlier were already detached
			// in the Source setter.
			if (m_source is IValueChangedProvider<T> provider)
			{
				provider.ValueChanged -= this.OnSourceValueChanged;
			}
		}

		/// <summary>
		/// Gets or sets the underlying source provider that this provider uses.
		/// </summary>
		public IValueProvider<T> Source
		{
			get => m_source;
			[param: DisallowNull]
			set
			{
				// Throws InvalidOperationException, not ArgumentNullException, for a null source.
				if (value is null)
                    throw new InvalidOperationException($"{nameof(value)} cannot be null");
				var source = value;

				// Assigning the same instance is a no-op: no resubscription and no notification.
				if (source == m_source)
				{
					return;
				}

				// Both values are read before the swap, so the comparison does not depend on event
				// wiring.
				var oldValue = source.Value;
				var valueChanged = !DefaultComparer.Equals(oldValue, m_source.Value);

				// Detach from old source
				if ((m_source is IValueChangedProvider<T> oldValueChangeProvider))
				{
					// Detaching before attaching keeps a stale source from forwarding changes
					// after the switch.
					oldValueChangeProvider.ValueChanged -= this.OnSourceValueChanged;
				}

				m_source = source;

				// Attach to new source
				if ((m_source is IValueChangedProvider<T> newValueChangeProvider))
				{
					newValueChangeProvider.ValueChanged += this.OnSourceValueChanged;
				}

				// Notify that the value has changed if it was necessary
				if (valueChanged)
				{
					// Raised after the new source is attached, so handlers that read Value see the
					// new source.
					this.ValueChanged?.Emit(this, oldValue);
				}
			}
		}

		/// <summary>
		/// Gets the value of the underlying source.
		/// </summary>
		public T Value => m_source.Value;

		#region Event Handling and Utilities

		/// <summary>
		/// Occurs when the <see cref="m_source"/> detects a value change.
		/// </summary>
		private void OnSourceValueChanged(Object? sender, ValueEventArgs<T> e)
		{
			// We have to intercept this event because the consumers are handling events
			// based on this object; but, we pass on the same event values to the consumer.
			this.ValueChanged?.Invoke(this, e);
		}
		#endregion
	}
}

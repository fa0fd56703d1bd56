namespace Foundation.Common.Data
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using Foundation.Annotations;
	using Foundation.Common.Diagnostics;
	using Foundation.Common.Reflection;
	using Foundation.Common.Serialization;
	using NLog;

	public static partial class ValueProviderExtensions
	{
		/// <summary>
		/// Shared by every extension method in this class; failures here are logged rather than
		/// thrown.
		/// </summary>
		private static readonly ILogger s_logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Tries to set the specified value or returns an error if the operation failed for whatever reason.
		/// </summary>
		public static Boolean TrySetValue<T>([NotNull] this IValuable<T> valuable, T value)
		{
			// The null check runs outside the try block, so a null argument still throws instead
			// of being logged and turned into false.
			Check.NotNull(valuable, nameof(valuable));

			// Any exception from the setter, including one from persisting the value, is swallowed
			// and reported as false.
			try
			{
				valuable.Value = value;

				return true;
			}
			catch (Exception e)
			{
				s_logger.Error(e, "{Valuable} could not be set to the specified value", valuable);
				return false;
			}
		}

		/// <summary>
		/// Initializes a new <see cref="ValueProviderExtensions.PersistedValueValuable{T}"/> from the specified
		/// <paramref name="valuable"/> that keeps its value in-sync with the data contract representation
		/// of <typeparamref name="T"/>.
		/// </summary>
		public static Valuable<T> AsDataContract<T>([NotNull] this Valuable<String> valuable, T undefinedValue)
			where T : class, IEquatable<T>
		{
			Check.NotNull(valuable, nameof(valuable));

			// Fails early, before any wrapper exists, when T cannot be written as a data contract.
			// Otherwise the failure would surface on the first read or write.
			ObjectFormatter.EnsureDataContract(typeof(T));

			return new ValueProviderExtensions.PersistedValueValuable<T>(valuable, undefinedValue);
		}

		/// <summary>
		/// Initializes a new <see cref="ValueProviderExtensions.PersistedValueValuable{T}"/> from the specified
		/// <paramref name="valuable"/> that keeps its value in-sync with the data contract representation
		/// of <typeparamref name="T"/>.
		/// </summary>
		public static Valuable<T> AsDataContract<T>([NotNull] this Valuable<String> valuable, T undefinedValue, [NotNull] IEqualityComparer<T> comparer)
			where T : class, IEquatable<T>
		{
			Check.NotNull(valuable, nameof(valuable));
			Check.NotNull(comparer, nameof(comparer));

			ObjectFormatter.EnsureDataContract(typeof(T));

			return new ValueProviderExtensions.PersistedValueValuable<T>(valuable, undefinedValue, comparer);
		}

		/// <summary>
		/// Tries to set the specified value to the given <see cref="IValueProvider{TValue}"/> if
		/// it supports setting its value (ie. is an <see cref="IValuable{TValue}"/> implementation).
		/// </summary>
		public static Boolean TrySetValue<TValue>(this IValueProvider<TValue> valueProvider, TValue value)
		{
			// Unlike the IValuable overload, this one lets setter exceptions propagate. False only
			// means the provider is read-only.
			if (valueProvider is IValuable<TValue> model)
			{
				model.Value = value;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Wraps the specified <paramref name="valueProvider"/> to expose its change
		/// notification if it supports the feature.
		/// </summary>
		public static IValueChangedProvider<TValue> WithChangeNotification<TValue>(this IValueProvider<TValue> valueProvider)
		{
			// Always returns a wrapper, even for providers without change notification.
			// Subscribing to it then simply never fires.
			return new ValueProviderExtensions.ValueProviderDecorator<TValue>(valueProvider);
		}

		/// <summary>
		/// Gets the <see cref="IValuable{TValue}"/> from the specified <see cref="IValueProvider{TValue}"/>. If the
		/// provider is not an <see cref="IValuable{TValue}"/> then a <c>NULL</c> reference is returned.
		/// </summary>
		/// <typeparam name="TValue">The type of value in the provider.</typeparam>
		/// <param name="valueProvider">The provider to examine.</param>
		/// <param name="valuable">The interface instance or <c>NULL</c>.</param>
		/// <returns>Whether the provider was an instance of <see cref="IValuable{TValue}"/> or not.</returns>
		public static Boolean TryGetValuable<TValue>(this IValueProvider<TValue> valueProvider, [NotNullWhen(true)] out IValuable<TValue>? valuable)
		{
			valuable = null;

			if (valueProvider is IValuable<TValue> v)
			{
				valuable = v;
			}

			// True exactly when the provider implemented IValuable; on false the out value stays
			// null.
			return !(valuable is null);
		}

		/// <summary>
		/// Ensures that the specified <paramref name="valueProvider"/> is an <see cref="IValuable{TValue}"/>; else
		/// returns a type-safe implementation that is immutable.
		/// </summary>
		public static IValuable<TValue> GetValuableOrDefault<TValue>(this IValueProvider<TValue> valueProvider, TValue defaultValue, String valueProvideDescription)
		{
			Check.NotEmpty(valueProvideDescription, nameof(valueProvideDescription));

			if (!valueProvider.TryGetValuable(out var valuable))
			{
				// Produces, for example, "Theme is immutable: it will not be possible to persist
				// or update the value".
				var message = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{2} is immutable: it will not be possible to {0} or {1} the value", "persist", "update", valueProvideDescription);
				s_logger.Warn(message);

				// The fallback is a separate in-memory value. Writes to it never reach the
				// original provider.
				return Valuable.Create(defaultValue);
			}

			return valuable;
		}

		/// <summary>
		/// Exposes the change notification of the wrapped provider when it supports the feature.
		/// </summary>
		private sealed class ValueProviderDecorator<TValue> : IValueChangedProvider<TValue>
		{
			private readonly IValueChangedProvider<TValue>? m_source;

			public ValueProviderDecorator(IValueProvider<TValue> valueProvider)
			{
				// Stays null when the provider has no change notification, which turns add and
				// remove into no-ops.
				m_source = valueProvider as IValueChangedProvider<TValue>;
			}

			public event EventHandler<ValueEventArgs<TValue>>? ValueChanged
			{
				add
				{
					if (!(m_source is null))
					{
						m_source.ValueChanged += value;
					}
				}
				remove
				{
					if (!(m_source is null))
					{
						m_source.ValueChanged -= value;
					}
				}
			}
		}

		/// <summary>
		/// A concrete <see cref="Valuable{T}"/> implementation that exposes its value as
		/// persisted XML data.
		/// </summary>
		private sealed partial class PersistedValueValuable<T> : Valuable<T>
			where T : class, System.IEquatable<T>
		{
			/// <summary>
			/// Hides the outer class logger so entries are tagged with this nested type.
			/// </summary>
			private static readonly ILogger s_logger = LogManager.GetCurrentClassLogger();
			private static readonly EqualityComparer<T> DefaultComparer = EqualityComparer<T>.Default;
			private T m_value;
			private readonly Valuable<String> m_storage;
			private readonly T m_undefinedValue;
			private readonly IEqualityComparer<T> m_comparer;

			public PersistedValueValuable(Valuable<String> storage, T undefinedValue)
				: this(storage, undefinedValue, DefaultComparer)
			{
			}

			public PersistedValueValuable(Valuable<String> storage, T undefinedValue, IEqualityComparer<T> comparer)
			{
				m_storage = storage;
				m_undefinedValue = undefinedValue;
				m_comparer = comparer;

				// A failed read is treated the same as nothing stored, so construction never
				// throws because of storage.
				String? persisted = null;

				try
				{
					persisted = m_storage.Value;
				}
				catch (Exception e)
				{
					s_logger.Error(e, "The persisted value could not be read from {Storage}", storage);
				}

				if (persisted is null)
				{
					m_value = UndefinedValue;
					return;
				}

				try
				{
					// A null result from deserialization also falls back to the undefined value,
					// so m_value is never null unless undefinedValue is.
					m_value = ObjectFormatter.FromXml<T>(persisted) ?? UndefinedValue;
				}
				catch (Exception e)
				{
					s_logger.Error(e, "The persisted {Type} could not be read from {Storage}", TypeTraits.GetPrettyTypeName<T>(), storage);
					m_value = UndefinedValue;
				}
			}

			public override T Value
			{
				get => m_value;
				[param: AllowNull]
				set
				{
					// Null is stored as the undefined value, so reading back after setting null
					// yields undefinedValue, not null.
					var valueOrDefault = value ?? this.UndefinedValue;

					// Skipping equal values avoids rewriting storage and raising spurious change
					// notices.
					if (this.Comparer.Equals(m_value, valueOrDefault))
					{
						// Same value, nothing changes
						return;
					}

					// Storage is written first. If formatting or the store throws, m_value and
					// listeners are left untouched.
					m_storage.Value = ObjectFormatter.FormatToXml<T>(valueOrDefault);
					m_value = valueOrDefault;

					// Listeners are notified only after both storage and the cached value hold the
					// new value.
					this.RaiseValueChanged(valueOrDefault);
				}
			}

			private Valuable<String> Storage => m_storage;
			private T UndefinedValue => m_undefinedValue;
			private IEqualityComparer<T> Comparer => m_comparer;

			public override String ToString()
			{
				return String.Join(", ",
					$"Storage = {this.Storage}",
					$"Value   = {this.Value}");
			}
		}
	}
}

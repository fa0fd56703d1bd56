using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Foundation.Annotations;

namespace Foundation.Common.Data
{
    /// <summary>
    /// Specifies a catalog of <see cref="IValueProvider{T}"/>.
    /// </summary>
    public interface IValueProviderCatalog
    {
        /// <summary>
        /// Gets the instance of <see cref="IValueProvider{T}"/> with the given key from the catalog.
        /// </summary>
        /// <typeparam name="T">The type of a value held by the requested instance of <see cref="IValueProvider{T}"/>.</typeparam>
        /// <param name="key">The key.</param>
        /// <returns>The instance of <see cref="IValueProvider{T}"/>.</returns>
        /// <exception cref="InvalidOperationException">The catalog does not contain an instanse of <see cref="IValueProvider{T}"/> for the given key.</exception>
        IValueProvider<T> Get<T>([NotNull] string key);

        /// <summary>
        /// Tries to get the instance of <see cref="IValueProvider{T}"/> with the given key from the catalog.
        /// </summary>
        /// <typeparam name="T">The type of a value held by the requested instance of <see cref="IValueProvider{T}"/>.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="valueProvider">
        /// When this method returns <see langword="true"/>, contains the instance of <see cref="IValueProvider{T}"/>; <see langword="null"/> otherwise.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the catalog contains an instance of <see cref="IValueProvider{T}"/> with the given key; <see langword="false"/> otherwise.
        /// </returns>
        bool TryGet<T>([NotNull] string key, [NotNullWhen(returnValue: true)]out IValueProvider<T>? valueProvider);
    }

    /// <summary>
    /// Specifies a registrar of <see cref="IValueProvider{T}"/> instances.
    /// </summary>
    public interface IValueProviderRegistrar
    {
        /// <summary>
        /// Registers an instance of <see cref="IValueProvider{T}"/> with the given key.
        /// </summary>
        /// <typeparam name="T">The type of a value held by the instance of <see cref="IValueProvider{T}"/> being registred.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="valueProvider">The instance of <see cref="IValueProvider{T}"/>.</param>
        void Register<T>([NotEmpty] string key, [NotNull] IValueProvider<T> valueProvider);
    }

    /// <summary>
    /// Provides a catalog of <see cref="IValueProvider{T}"/> instances.
    /// </summary>
    public sealed class ValueProviderCatalog : IValueProviderCatalog, IValueProviderRegistrar
    {
        #region Fields

        private readonly IValueProviderCatalog _parentValueProviderCatalog;
        private readonly Dictionary<string, object> _valueProvidersByKey;
        private readonly object _syncRoot;

        /// <summary>
        /// Becomes true on the first Get or TryGet and stays true, after which Register throws.
        /// </summary>
        private bool _notLocked;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a root catalog: keys it does not hold are not found.
        /// </summary>
        public ValueProviderCatalog()
            : this(new EmptyValueProviderCatalog())
        {
        }

        /// <summary>
        /// Private: child catalogs are created through CreateChild.
        /// </summary>
        private ValueProviderCatalog([NotNull] IValueProviderCatalog parentValueProviderCatalog)
        {
            Check.NotNull(parentValueProviderCatalog, nameof(parentValueProviderCatalog));

            _parentValueProviderCatalog = parentValueProviderCatalog;
            _valueProvidersByKey = new Dictionary<string, object>();
            _syncRoot = new object();
        }

        #endregion

        #region Interface

        /// <summary>
        /// Creates a child <see cref="IValueProviderCatalog"/> for a given <see cref="IValueProviderCatalog"/>.
        /// </summary>
        /// <param name="parentValueProviderCatalog">The parent <see cref="IValueProviderCatalog"/>.</param>
        /// <returns>The child <see cref="IValueProviderCatalog"/>.</returns>
        public static ValueProviderCatalog CreateChild([NotNull] IValueProviderCatalog parentValueProviderCatalog)
        {
            return new ValueProviderCatalog(parentValueProviderCatalog);
        }

        /// <inheritdoc cref="IValueProviderRegistrar.Register{T}"/>
        public void Register<T>(string key, IValueProvider<T> valueProvider)
        {
            Check.NotEmpty(key, nameof(key));
            Check.NotNull(valueProvider, nameof(valueProvider));

            lock (_syncRoot)
            {
                if (_notLocked)
                    throw new InvalidOperationException(
                        "It is impossible to add a new value provider to a catalog that has already been used to get a value provider.");

                // Dictionary.Add throws on a duplicate key, so a key can be registered once per
                // catalog.
                _valueProvidersByKey.Add(key, valueProvider);
            }
        }

        /// <inheritdoc cref="IValueProviderCatalog.Get{T}"/>
        public IValueProvider<T> Get<T>(string key)
        {
            Check.NotEmpty(key, nameof(key));

            lock (_syncRoot)
            {
                // Any lookup, even one that misses, freezes further registration.
                _notLocked = true;

                // Keys missing here are resolved by the parent, so a child can shadow parent keys.
                if (!_valueProvidersByKey.TryGetValue(key, out var valueProvider))
                    return _parentValueProviderCatalog.Get<T>(key);

                // A type mismatch throws instead of falling back to the parent.
                if (!(valueProvider is IValueProvider<T> castedValueProvider))
                    throw new InvalidOperationException(
                        $"Invalid value provider type. Expected: {typeof(IValueProvider<T>).Name}, found: {valueProvider.GetType().Name}, key: {key}.");

                return castedValueProvider;
            }
        }

        /// <inheritdoc cref="IValueProviderCatalog.TryGet{T}"/>
        public bool TryGet<T>(string key, [NotNullWhen(true)] out IValueProvider<T>? valueProvider)
        {
            Check.NotEmpty(key, nameof(key));

            lock (_syncRoot)
            {
                valueProvider = null;
                _notLocked = true;

                // Unlike Get, a local entry of the wrong type falls through to the parent instead
                // of throwing.
                return (_valueProvidersByKey.TryGetValue(key, out var x) && x is IValueProvider<T> castedValueProvider &&
                        (valueProvider = castedValueProvider) != null || _parentValueProviderCatalog.TryGet(key, out valueProvider));
            }
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Terminal catalog: Get always throws and TryGet always returns false.
        /// </summary>
        private sealed class EmptyValueProviderCatalog : IValueProviderCatalog
        {
            public IValueProvider<TValue> Get<TValue>(string key)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                    "The catalog does not contain a value provider for the key '{0}'.", key));
            }

            public bool TryGet<TValue>(string key, [NotNullWhen(true)] out IValueProvider<TValue>? valueProvider)
            {
                valueProvider = null;
                return false;
            }
        }

        #endregion
    }

    public static class ValueProviderCatalogExtensions
    {
        public static IValueProvider<T> Get<T>([NotNull] this IValueProviderCatalog catalog, string key,
            T fallbackValue)
        {
            Check.NotNull(catalog, nameof(catalog));

            // When no provider exists, a new provider holding fallbackValue is returned; it is not
            // registered in the catalog.
            return catalog.TryGet(key, out IValueProvider<T> valueProvider)
                ? valueProvider!
                : ValueProvider.Create(fallbackValue);
        }
    }
}
